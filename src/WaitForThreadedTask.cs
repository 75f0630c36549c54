/*
 * Runs an action on a thread-pool thread and lets a coroutine yield until it ends; exceptions are
 * logged and still end the wait.
 */
using System;
using System.Threading;
using UnityEngine;

internal class WaitForThreadedTask : CustomYieldInstruction
{
    private bool isRunning;

    public WaitForThreadedTask(Action task, System.Threading.ThreadPriority priority = System.Threading.ThreadPriority.Normal)
    {
        // Set before queueing, so keepWaiting is true even before the pool starts the task.
        isRunning = true;
        ThreadPool.QueueUserWorkItem((o) =>
        {
            try
            {
                task();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            // Placed after the catch, so a task that throws still releases the waiting coroutine.
            isRunning = false;
        });
    }

    public override bool keepWaiting
    {
        get
        {
            return isRunning;
        }
    }
}
