// Stand-in for the UnbiasedTime plugin (a clock that cheating with the device time cannot move): here, the device clock.
using System;
using UnityEngine;

public sealed class UnbiasedTime
{
    private static readonly UnbiasedTime instance = new UnbiasedTime();

    private UnbiasedTime()
    {
    }

    public static UnbiasedTime Instance
    {
        get { return instance; }
    }

    /// <summary>Local time, moved by however far the host has moved the device clock.</summary>
    public DateTime Now()
    {
        return DateTime.Now + UnityHost.ClockOffset;
    }
}
