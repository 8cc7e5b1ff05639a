using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>Drives the game as the host does: scenes from the example's builder, frames, input actions.</summary>
public static class Game
{
    public static readonly List<string> logs = new List<string>();
    public static readonly List<string> sounds = new List<string>();

    static Game()
    {
        Scenes.Register();
        Debug.logged += line => logs.Add(line);
        AudioSource.played += source => sounds.Add(source.clip.name);
    }

    /// <summary>A fresh engine with the named scene loaded; House starts with the given player count.</summary>
    public static void Load(string scene, int players = 1)
    {
        EngineLoop.Reset();
        logs.Clear();
        sounds.Clear();
        LevelManager.playersCount = players;
        UnityEngine.Random.InitState(1);
        EngineLoop.LoadSceneNow(scene);
    }

    public static void Frames(int count) { EngineLoop.RunFrames(count); }

    public static void Seconds(float seconds) { EngineLoop.RunFrames(Mathf.CeilToInt(seconds * 60)); }

    public static GameObject Find(string name) { return Scenes.Find(name); }

    public static T Find<T>(string name) { return Find(name).GetComponent<T>(); }

    public static InputAction Action(string name) { return InputSystem.actions.FindAction(name); }

    /// <summary>Holds the button for a frame and lets it go for another.</summary>
    public static void Tap(string action)
    {
        Action(action).Press();
        Frames(1);
        Action(action).Release();
        Frames(1);
    }
}
