// Tests that call the app's code in the test process share one engine, one scene holding GlobalValues and
// one data folder, so they run one after another.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[CollectionDefinition("in-process", DisableParallelization = true)]
public class InProcess
{
    static string _dir;

    /// <summary>Points the engine at a fresh data folder and opens a scene with GlobalValues, once.</summary>
    public static string Up()
    {
        if (_dir != null) return _dir;
        _dir = Path.Combine(Path.GetTempPath(), "edu-in-" + Guid.NewGuid().ToString("N"));
        Engine.DataPath = Path.Combine(_dir, "Edu_Data");
        Engine.PersistentDataPath = _dir;
        Engine.RegisterScene(0, "test", () => new GameObject("GlobalValues").AddComponent<GlobalValues>());
        Engine.LoadSceneNow(0);
        return _dir;
    }
}
