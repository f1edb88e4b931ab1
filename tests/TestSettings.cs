using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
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

public static class Singletons
{
    /// <summary>
    /// Runs body with instance as Singleton&lt;T&gt;.Instance, then puts back the one found: the game's
    /// launch initializes the shared singletons once a process.
    /// </summary>
    public static void With<T>(T instance, Action body) where T : class, new()
    {
        FieldInfo field = typeof(Singleton<T>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
        object before = field.GetValue(null);
        field.SetValue(null, instance);
        try
        {
            body();
        }
        finally
        {
            field.SetValue(null, before);
        }
    }
}
