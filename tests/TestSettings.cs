using System;
using System.Diagnostics;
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
