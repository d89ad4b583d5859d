// Stand-in for the UnbiasedTime plugin: the device clock (there is no time server to correct it here).
using System;

public class UnbiasedTime
{
    public static readonly UnbiasedTime Instance = new UnbiasedTime();

    public DateTime Now() { return DateTime.Now; }
}
