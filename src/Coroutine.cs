using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lightweight Coroutine implementation based on the IEnumerator interface.
/// </summary>
public class Coroutine
{
    #region Methods (9) 

    private Coroutine(IEnumerator enumerator)
    {
        // The stack holds the nested enumerators; the top one is the one currently advanced.
        this.enumerators = new Stack<IEnumerator>();
        this.enumerators.Push(enumerator);
    }

    // [summary]
    // Test if Coroutine is finished or removed.
    // [/summary]
    // [returns]True if no enumator is left.[/returns]
    public bool Finished
    {
        get;
        private set;
    }

    // [summary]
    // Test if Coroutine execution is suspended.
    // [/summary]
    // [returns]True if the Coroutine is suspended.[/returns]
    public bool Suspended
    {
        get;
        set;
    }

    // [summary]
    // Starts a method IEnumerator and 
    // registers it to the Coroutine Manager.
    // [/summary]
    // [param name="enumerator"]
    // Another Coroutine or IEnumerator function.
    // [/param]
    // [returns]Coroutine object.[/returns]
    public static Coroutine StartCoroutine(IEnumerator enumerator)
    {
        if (null == enumerator)
        {
            // A null enumerator yields a null Coroutine rather than one that is already finished.
            return null;
        }

        return new Coroutine(enumerator);
    }

    // [summary]
    // Internal Coroutine function for timed delay.
    // [/summary]
    // [param name="seconds"]
    // Time to halt Coroutine execution.
    // [/param]
    // [returns]IEnumertor[/returns]
    public static IEnumerator WaitForSeconds(float seconds)
    {
        // Because of do-while, at least one frame is always waited even for zero or negative
        // seconds.
        do
        {
            seconds -= UnityEngine.Time.deltaTime;
            yield return null;
        }
        while (seconds > 0.0f);
    }

    // [summary]
    // Runs the Coroutine until completion.
    // [/summary]
    public void Finish()
    {
        // Blocks the caller until done, or until the coroutine is suspended, as RunFor does.
        while (!this.Finished && !this.Suspended)
        {
            this.Run();
        }
    }

    // [summary]
    // Executes the Coroutine for subordinated (nested) IEnumerators.
    // [/summary]
    public void Run()
    {
        if (this.Finished == true || this.Suspended == true)
        {
            return;
        }

        var enumerator = this.enumerators.Peek();
        if (null != enumerator)
        {
            bool enumeratorNotEmpty = enumerator.MoveNext();
            
            if (enumeratorNotEmpty)
            {
                if (enumerator == null)
                {
                    Diagnostics.LogError("Current == null");
                }

                // A yielded IEnumerator is pushed and runs to completion before the parent resumes
                // on a later Run.
                if (enumerator.Current is IEnumerator)
                {
                    this.enumerators.Push((IEnumerator)enumerator.Current);
                }
            }
            else
            {
                this.enumerators.Pop();
                // Finished becomes true only when the outermost enumerator is exhausted.
                this.Finished = this.enumerators.Count == 0;
            }
        }
    }

    // [summary]
    // Executes the Coroutine until it finishes or for specified seconds.
    // [/summary]
    // [param name="seconds"]Time to execute the Coroutine.[/param]
    public void RunFor(float seconds)
    {
        long currentTime = System.DateTime.Now.Ticks;
        long executeTimeInTicks = (long)(seconds * System.TimeSpan.TicksPerSecond);

        while (!this.Finished && !this.Suspended && (System.DateTime.Now.Ticks - currentTime) < executeTimeInTicks)
        {
            this.Run();
            // Yielding BreakFor ends this time slice early even if time remains.
            if (!this.Finished && this.enumerators.Peek().Current != null && this.enumerators.Peek().Current is CoroutineOrder && (CoroutineOrder)this.enumerators.Peek().Current == CoroutineOrder.BreakFor)
            {
                break;
            }
        }
    }
    #endregion Methods 

    #region Types (1) 

    /// <summary>
    /// [Return Coroutine.CoroutineOrder.BreakFor]
    /// Breaks off the Coroutine execution until the next Run() cycle.
    /// </summary>
    public enum CoroutineOrder
    {
        // [summary]
        // If this coroutine order is returned, the next step will be executed only
        // after the next execution of the Run() method.
        // [/summary]
        BreakFor,
    }
    #endregion Types 

    #region Fields (1) 

    private Stack<IEnumerator> enumerators;
    #endregion Fields 
}
