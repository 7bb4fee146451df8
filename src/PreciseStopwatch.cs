using System;
using UnityEngine;

/// <summary>
/// Wall-clock timer using DateTime.Now, so clock changes during a measurement distort the result.
/// </summary>
public class PreciseStopwatch
{
    // Realistically, it doesn't seem to be worth using DateTime over Stopwatch at all for that part of the application

    DateTime startTime;
    DateTime endTime;

    public PreciseStopwatch()
    {
        Start();
    }

    public PreciseStopwatch Start()
    {
        startTime = DateTime.Now;
        endTime = startTime;

        return this;
    }

    public PreciseStopwatch Stop()
    {
        endTime = DateTime.Now;
        return this;
    }
    public double ElapsedSeconds()
    {
        Stop();
        // Reading the elapsed time also stops the watch.
        return (endTime - startTime).Ticks / (double)TimeSpan.TicksPerSecond;
    }

    public double ElapsedMs()
    {
        Stop();
        return (endTime - startTime).Ticks / (double)TimeSpan.TicksPerMillisecond;
    }

    public void PrintDoneInSeconds()
    {
        Debug.Log($"Done in: {ElapsedSeconds()}s");
    }

    public void PrintDoneInMs()
    {
        Debug.Log($"Done in: {ElapsedMs()}ms");
    }
}
