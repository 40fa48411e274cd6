/*
 * Runs delegates on the UI thread from any thread through a stored SynchronizationContext, held by
 * one eagerly created instance. Initialize must be called with the UI context before any other
 * member; each other method checks this first and throws InvalidOperationException if it has not
 * happened. Post queues work without waiting, and RequestAsync queues work and returns a Task
 * completed with its result or exception. RequestSend blocks the caller until the work has
 * finished.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ObteRix
{
    /// <summary>
    /// 一个静态的UI线程调度器，用于从任何线程安全地将工作派发到UI线程。
    /// 维护SynchronizationContext是WinForms最传统的跨线程调用方式
    /// </summary>
    public class UiDispatcher
    {

        private static readonly UiDispatcher InstanceValue = new UiDispatcher();
        private SynchronizationContext uiContext=null;

        private UiDispatcher()
        {

        }

        public static UiDispatcher Instance => InstanceValue;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="uiContext"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public void Initialize(SynchronizationContext uiContext) => this.uiContext = uiContext ?? throw new ArgumentNullException(nameof(uiContext));

        /// <summary>
        /// post通知
        /// </summary>
        /// <param name="action"></param>
        public void Post(Action action)
        {
            CheckInitialized();
            // _ == null 说明调用者并不会将任何数据传递给 SendOrPostCallback
            uiContext.Post(_ => action(), null); //uiContext 是主线程上的同步上下文。Post(...) 方法是线程安全的，意味着可以从任意线程调用它
        }

        /// <summary>
        /// 调用逻辑带一个参数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="action"></param>
        /// <param name="state"></param>
        public void Post<T>(Action<T> action, T state)
        {
            CheckInitialized();
            // The state travels as object and is cast back to T inside the callback.
            uiContext.Post(s => action((T)s), state);
        }

        /// <summary>
        /// 异步调用，不阻塞界面
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="func"></param>
        /// <returns></returns>
        public Task<TResult> RequestAsync<TResult>(Func<TResult> func)
        {
            CheckInitialized();
            // 生命一个结果对象，泛型能保证类型安全性
            var tcs = new TaskCompletionSource<TResult>();
            // The task completes on the UI thread, and because no RunContinuationsAsynchronously
            // option is set, continuations of the returned task may run synchronously there.
            uiContext.Post(_ =>
            {
                try
                {
                    TResult result = func();
                    // 设置结果
                    tcs.SetResult(result);
                }
                catch (Exception ex)
                {
                    // Exceptions from func are stored in the task instead of propagating on the UI
                    // thread.
                    tcs.SetException(ex);
                }
             }, null);
            return tcs.Task;
        }

        /// <summary>
        /// 带一个输入
        /// </summary>
        /// <typeparam name="TInput"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="func"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public Task<TResult> RequestAsync<TInput, TResult>(Func<TInput, TResult> func, TInput input)
        {
            CheckInitialized();
            var tcs = new TaskCompletionSource<TResult>();
            // input is passed as the Post state and cast back to TInput inside the callback.
            uiContext.Post(state =>
            {
                try
                {
                    TResult result = func((TInput)state);
                    tcs.SetResult(result);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            },input);
            return tcs.Task;
        }


        public TResult RequestSend<TResult>(Func<TResult> func)
        {
            CheckInitialized();

            TResult result = default;
            // Send blocks until func has run on the UI thread, so if that thread is itself waiting
            // on the caller, neither can proceed. The result comes back through the captured
            // local.
            uiContext.Send(_ =>
            {
                result = func();
            }, null);
            return result;
        }

        private void CheckInitialized()
        {
            if (uiContext == null)
                throw new InvalidOperationException("UiDispatcher尚未初始化。请确保在主UI线程上调用了 Initialize(SynchronizationContext.Current)。");
        }


    }
}
