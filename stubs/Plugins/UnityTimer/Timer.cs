// Stand-in for UnityTimer's Timer (global namespace, as the project uses it): timers that call back after a duration,
// optionally looped, in scaled or real time, advanced by the engine stand-in's frame loop. A timer with an owner
// stops when the owner is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public class Timer
{
    static readonly List<Timer> timers = new List<Timer>();
    static readonly Action updater = UpdateAll;
    static int lastFrame;

    readonly float duration;
    readonly Action onComplete;
    readonly Action<float> onUpdate;
    readonly bool isLooped, useRealTime;
    readonly MonoBehaviour owner;
    readonly bool hasOwner;
    float elapsed;
    bool done;

    public bool isPaused { get; private set; }

    Timer(float duration, Action onComplete, Action<float> onUpdate, bool isLooped, bool useRealTime, MonoBehaviour owner)
    {
        this.duration = duration;
        this.onComplete = onComplete;
        this.onUpdate = onUpdate;
        this.isLooped = isLooped;
        this.useRealTime = useRealTime;
        this.owner = owner;
        hasOwner = !ReferenceEquals(owner, null);
    }

    /// <summary>Calls onComplete after duration seconds (again every duration if looped), onUpdate each frame with the
    /// seconds elapsed.</summary>
    public static Timer Register(float duration, Action onComplete, Action<float> onUpdate = null, bool isLooped = false,
        bool useRealTime = false, MonoBehaviour autoDestroyOwner = null)
    {
        var timer = new Timer(duration, onComplete, onUpdate, isLooped, useRealTime, autoDestroyOwner);
        // Engine.Reset clears the frame updaters and restarts the frame count: drop what ran before it, register again
        if (Time.frameCount < lastFrame) timers.Clear();
        lastFrame = Time.frameCount;
        Engine.RemoveFrameUpdater(updater);
        Engine.AddFrameUpdater(updater);
        timers.Add(timer);
        return timer;
    }

    public void Cancel()
    {
        done = true;
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void Resume()
    {
        isPaused = false;
    }

    static void UpdateAll()
    {
        lastFrame = Time.frameCount;
        foreach (Timer t in timers.ToArray()) t.Tick();
        timers.RemoveAll(t => t.done);
    }

    void Tick()
    {
        if (done) return;
        if (hasOwner && owner == null)
        {
            done = true;
            return;
        }
        if (isPaused) return;
        elapsed += useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
        Call(() => { if (onUpdate != null) onUpdate(Math.Min(elapsed, duration)); });
        if (elapsed + 1e-5f < duration) return;
        Call(() => { if (onComplete != null) onComplete(); });
        if (isLooped) elapsed -= duration;
        else done = true;
    }

    static void Call(Action a)
    {
        try { a(); }
        catch (Exception e) { Debug.LogException(e); }
    }
}
