/*
 * Tests UiDispatcher, a single shared instance that runs work through the SynchronizationContext
 * given to Initialize. Each test hands it a fresh OneThreadContext, so work can be checked by the
 * thread it ran on, and stops that thread afterwards. Results come back through Tasks or blocking
 * sends, and the state before Initialize is tried in a separate AppDomain where the instance is
 * new.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ObteRix;
using Xunit;

public class UiDispatcherTests : IDisposable
{
    // runs posted work on the one thread it owns
    private sealed class OneThreadContext : SynchronizationContext
    {
        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        public readonly Thread Thread;

        public OneThreadContext()
        {
            // The thread runs actions in the order they were added until Stop completes the
            // collection; as a background thread it never holds the process open.
            Thread = new Thread(() =>
            {
                foreach (var action in work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true };
            Thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state) => work.Add(() => d(state));

        /// <summary>
        /// Send queues the call and blocks until it has run, then throws any error it caught on the
        /// caller's thread.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
        }

        public void Stop() => work.CompleteAdding();
    }

    private readonly OneThreadContext ui = new OneThreadContext();
    private readonly UiDispatcher dispatcher = UiDispatcher.Instance;

    public UiDispatcherTests() => dispatcher.Initialize(ui);

    public void Dispose() => ui.Stop();

    [Fact]
    public void PostRunsOnTheUiThread()
    {
        var ran = new TaskCompletionSource<Thread>();
        dispatcher.Post(() => ran.SetResult(Thread.CurrentThread));
        // Task.Result blocks until the posted action has run on the context's thread and set its
        // result.
        Assert.Same(ui.Thread, ran.Task.Result);

        var state = new TaskCompletionSource<string>();
        dispatcher.Post(s => state.SetResult(s + Thread.CurrentThread.ManagedThreadId), "线程");
        Assert.Equal("线程" + ui.Thread.ManagedThreadId, state.Task.Result);
    }

    [Fact]
    public void RequestsBringBackResultsAndErrors()
    {
        Assert.Same(ui.Thread, dispatcher.RequestAsync(() => Thread.CurrentThread).Result);
        // Errors from RequestAsync arrive wrapped in AggregateException when the task is waited
        // on, while RequestSend throws the original exception type.
        Assert.Equal(6, dispatcher.RequestAsync<int, int>(x => x * 2, 3).Result);
        var failed = dispatcher.RequestAsync<string, int>(int.Parse, "x");
        Assert.IsType<FormatException>(Assert.Throws<AggregateException>(() => failed.Wait()).InnerException);
        var thrown = dispatcher.RequestAsync<int>(() => throw new InvalidOperationException());
        Assert.IsType<InvalidOperationException>(Assert.Throws<AggregateException>(() => thrown.Wait()).InnerException);
        Assert.Same(ui.Thread, dispatcher.RequestSend(() => Thread.CurrentThread));
        Assert.Throws<ArgumentException>(() => dispatcher.RequestSend<int>(() => throw new ArgumentException()));
    }

    [Fact]
    public void InitializeRejectsNull()
    {
        Assert.Throws<ArgumentNullException>(() => dispatcher.Initialize(null));
    }

    private static void PostBeforeInitialize() => UiDispatcher.Instance.Post(() => { });

    [Fact]
    public void CallsBeforeInitializeFailInAFreshProcessInstance()
    {
        // A new AppDomain has its own static state, so UiDispatcher.Instance there has never been
        // initialized; the domain is unloaded even when the assertion fails.
        var setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(UiDispatcherTests).Assembly.Location) };
        AppDomain fresh = AppDomain.CreateDomain("UiDispatcher", null, setup);
        try
        {
            Assert.Throws<InvalidOperationException>(() => fresh.DoCallBack(PostBeforeInitialize));
        }
        finally
        {
            AppDomain.Unload(fresh);
        }
    }
}
