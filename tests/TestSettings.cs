using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Frames
{
    /// <summary>
    /// Network answers arrive through Engine.Post: runs frames until done, failing after 10 s.
    /// </summary>
    public static void StepUntil(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "no answer in time");
            Engine.Step();
            Thread.Sleep(5);
        }
    }
}

public static class TestData
{
    /// <summary>
    /// Points GAME_DATA_DIR at a new empty folder and resets the engine over it; returns the folder.
    /// </summary>
    public static string FreshData()
    {
        string dir = Directory.CreateTempSubdirectory("basketball-test").FullName;
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Engine.Reset();
        return dir;
    }
}
