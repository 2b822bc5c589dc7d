using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh world: a new save folder and "Menu" loaded through the
/// example's own scene code. Engine and game statics are shared, so tests run one at a time.
/// </summary>
public abstract class World : IDisposable
{
    protected readonly string dataPath;
    protected readonly StringWriter output = new StringWriter();

    /// <summary>The game's static fields as a fresh program start has them.</summary>
    static readonly (FieldInfo field, object value)[] statics = typeof(DataBase).Assembly.GetTypes()
        .Where(t => !t.IsGenericTypeDefinition)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => (f, f.GetValue(null))).ToArray();

    protected World()
    {
        foreach (var (field, value) in statics) field.SetValue(null, value);
        dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"), "data");
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        Game.Boot();
    }

    /// <summary>Runs input lines as the example reads them, and returns what they printed.</summary>
    protected string Run(params string[] lines)
    {
        output.GetStringBuilder().Clear();
        foreach (var line in lines) Game.Execute(line, output);
        return output.ToString();
    }

    protected static T Get<T>(string path) where T : Component { return Game.Find(path).GetComponent<T>(); }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(Path.GetDirectoryName(dataPath), true);
    }
}
