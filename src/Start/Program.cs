using System;
using UnityPlayer;

// The start: what the Unity player does when the game is launched on the phone.
// It builds the first scene ("Intro") and then takes the typed commands that stand in for the touch screen.
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.boot();
        Commands.run(Console.In);
        Player.applicationEnds();
    }
}
