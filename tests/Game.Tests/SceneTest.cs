using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh program on a fresh save: the game's static state is set back as
/// at process start, the engine is cleared and "MergeScene" is loaded.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        PlayerPrefs.Path = Path.Combine(Path.GetTempPath(), $"game-tests-prefs-{Environment.ProcessId}.json");
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Restart();
    }

    public void Dispose() => File.Delete(PlayerPrefs.Path);

    /// <summary>
    /// Like quitting and starting the program again: statics reset, PlayerPrefs read back from its file.
    /// </summary>
    protected static void Restart()
    {
        foreach (var type in typeof(SaveData).Assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition)
            {
                continue;
            }
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsLiteral && !field.IsInitOnly)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
            // Reflection's Invoke doesn't run a type initializer twice; a call from emitted code does.
            if (type.TypeInitializer != null)
            {
                var rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
                var il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, type.TypeInitializer);
                il.Emit(OpCodes.Ret);
                rerun.Invoke(null, null);
            }
        }
        PlayerPrefs.Path = PlayerPrefs.Path;
        Scenes.Start();
        Scenes.Run(0.1f);
    }
}
