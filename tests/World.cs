using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine for each test: no objects, the clock at zero, empty settings in a folder of its own.</summary>
public abstract class World : IDisposable
{
    protected World()
    {
        string data = Path.Combine(Path.GetTempPath(), "fitness-race-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
        Engine.Reset();
        PlayerPrefs.Reload();
        typeof(Preferences).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.SetValue(null, null);
    }

    public virtual void Dispose() => Engine.Reset();
}
