// Stand-in for the UnbiasedTime plugin: the device clock. The device lives in the player's simulated time:
// its clock starts at the real time when the program starts and runs on with the frames (also while the game
// is in the background).
using System;
using UnityPlayer;

public class UnbiasedTime
{
    public static readonly UnbiasedTime Instance = new UnbiasedTime();

    public DateTime Now() { return Player.clockAtStart.AddSeconds(Player.realSeconds); }
}
