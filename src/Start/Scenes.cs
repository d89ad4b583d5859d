using UnityPlayer;

// The scenes of the game, as the Unity editor would have saved them: the objects, the game's
// components on them and the values they hold. Registered in build order; "Intro" is the first.
public static partial class Scenes
{
    public static void boot()
    {
        Player.reset();
        Player.addScene("Intro", intro);
        Player.loadScene("Intro");
    }

    static void intro()
    {
    }
}
