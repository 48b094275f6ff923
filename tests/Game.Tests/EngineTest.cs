using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine's state is static, like Unity's, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh scene and records what the game logs.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly List<string> logs = new List<string>();

    protected EngineTest()
    {
        Engine.Reset();
        Application.logMessageReceived += (message, stack, type) => logs.Add(message);
    }

    public void Dispose() => Engine.Reset();

    // A scene object whose fields are set before it wakes, as the editor does.
    protected static T Make<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        T component = go.AddComponent<T>();
        setup?.Invoke(component);
        go.SetActive(true);
        return component;
    }
}
