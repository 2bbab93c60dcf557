/*
 * Accumulates scaled game time: each Update adds Time.deltaTime times Multiplier to Value unless
 * Paused is set.
 */
using UnityEngine;

public class Timer {
    public Timer()
    {
        this.Paused = false;
        this.Delta = 0.0f;
        this.Multiplier = 1.0f;
        this.Value = 0.0f;
    }

    public float Delta { get; set; }

    public float Multiplier { get; set; }

    public bool Paused { get; set; }

    public bool System { get; set; }

    public float Value { get; set; }

    /// <summary>
    /// Delta holds the unscaled frame time, not the scaled step. With Multiplier 2 and a 0.016
    /// frame, Delta is 0.016 and Value grows by 0.032.
    /// </summary>
    public void Update() {
        if (!Paused) {
            Delta = Time.deltaTime;
            Value += Time.deltaTime * Multiplier;
        }
        else {
            Delta = 0.0f;
        }
    }

    public void Reset() {
        Value = 0.0f;
    }
}
