// Stands in for the MAUI platform (the host this machine lacks): its main thread, a queue of work pumped on it,
// and the dispatcher, timers and SynchronizationContext that post to that queue.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace MauiPlatform;

/// <summary>The main thread's queue: awaits on the main thread come back through it.</summary>
sealed class QueueContext : SynchronizationContext
{
    readonly BlockingCollection<(SendOrPostCallback, object?)> queue = new();
    public int ThreadId { get; private set; }

    /// <summary>Called on the main thread after each item that left the queue empty.</summary>
    public Action? Idle;
    public Action<Exception>? Error;

    public override void Post(SendOrPostCallback d, object? state)
    {
        // Work posted after the app closed is dropped.
        try { queue.Add((d, state)); }
        catch (InvalidOperationException) { }
    }

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (Environment.CurrentManagedThreadId == ThreadId) { d(state); return; }
        using var done = new ManualResetEventSlim();
        Post(_ => { try { d(state); } finally { done.Set(); } }, null);
        done.Wait();
    }

    public override SynchronizationContext CreateCopy() => this;

    public void Run()
    {
        ThreadId = Environment.CurrentManagedThreadId;
        SetSynchronizationContext(this);
        foreach (var (d, state) in queue.GetConsumingEnumerable())
        {
            try
            {
                d(state);
                if (queue.Count == 0)
                    Idle?.Invoke();
            }
            catch (Exception ex) { Error?.Invoke(ex); }
        }
    }

    public void Stop() => queue.CompleteAdding();
}

sealed class QueueDispatcher(QueueContext context) : IDispatcher
{
    public bool IsDispatchRequired => Environment.CurrentManagedThreadId != context.ThreadId;

    public bool Dispatch(Action action)
    {
        context.Post(_ => action(), null);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new QueueTimer(this);
}

sealed class QueueTimer(IDispatcher dispatcher) : IDispatcherTimer
{
    Timer? timer;
    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => timer != null;
    public event EventHandler? Tick;

    public void Start()
    {
        Stop();
        timer = new Timer(_ => dispatcher.Dispatch(() =>
        {
            if (timer == null) return;
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
        timer?.Dispose();
        timer = null;
    }
}

sealed class QueueDispatcherProvider(QueueDispatcher dispatcher, QueueContext context) : IDispatcherProvider
{
    public IDispatcher? GetForCurrentThread() =>
        Environment.CurrentManagedThreadId == context.ThreadId ? dispatcher : null;
}
