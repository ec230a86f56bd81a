using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game afresh for each test as the README's play command does: the scripts' statics as a new
// run has them, the start's scene and assets, a fixed seed; then drives it with the typed commands.
public static class Game
{
    /// <summary>
    /// Values of every writable static field in the game's assembly, taken once, before any test
    /// has changed them.
    /// </summary>
    private static Dictionary<FieldInfo, object> initial;

    public static void Start()
    {
        if (initial == null)
        {
            initial = new Dictionary<FieldInfo, object>();
            // Open generic types are skipped because their class constructors cannot run and their
            // statics cannot be read.
            foreach (Type type in typeof(GameStatus).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                // The static initialisers run first, so the snapshot holds the values a fresh run
                // starts with, not the defaults.
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                // Constants and readonly fields are skipped and are never reset here.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
                    initial[field] = field.GetValue(null);
            }
        }
        foreach (KeyValuePair<FieldInfo, object> pair in initial)
        {
            object value = pair.Value;
            // Each test gets a new dictionary filled from the snapshot, so entries one test adds
            // never reach the next. The dictionary type needs a parameterless constructor.
            if (value is IDictionary entries)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry entry in entries) copy.Add(entry.Key, entry.Value);
                value = copy;
            }
            pair.Key.SetValue(null, value);
        }
        // The statics are restored first. The seed of 1 makes random outcomes repeat from run to
        // run. One frame runs before any test reads the scene.
        Engine.Reset();
        UnityEngine.Random.InitState(1);
        Scene.Build();
        Engine.Frame();
    }

    /// <summary>
    /// Runs the commands in order and joins whatever each one prints.
    /// </summary>
    public static string Run(params string[] commands) { return string.Concat(commands.Select(Scene.Command)); }

    /// <summary>
    /// UnlockAll comes first so any level's button is clickable. Each wait lets a menu fade finish.
    /// </summary>
    public static void Play(int level) { Run("click UI/Menu/Main/UnlockAll", "click UI/Menu/Main/Play", "wait 1", "click UI/Menu/LevelSelect/Level" + level, "wait 1"); }

    // What show prints of the object itself, past its position.
    public static string Top(string path) { return Engine.Show(path).Split('\n')[0].Split(") ", 2).Last().Trim(); }

    /// <summary>
    /// This is a prefix match on each trimmed line, so "numlet" also counts "numlet (Clone)".
    /// </summary>
    public static int Count(string path, string name) { return Engine.Show(path).Split('\n').Count(line => line.TrimStart().StartsWith(name)); }

    /// <summary>
    /// Throws if no defense by that name exists under World/Defenses.
    /// </summary>
    public static Defense Defense(string name) { return GameObject.Find("World/Defenses/" + name).GetComponent<Defense>(); }
}
