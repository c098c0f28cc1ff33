// Stand-in for Cysharp's UniTask (not served by NuGet here): UniTask and UniTask<T> over
// System.Threading.Tasks, and Yield resumed by the engine loop stand-in on the next frame.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        Update
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        internal static readonly List<Action> Yielded = new List<Action>();

        private readonly Task _task;

        internal UniTask(Task task)
        {
            _task = task;
        }

        public ConfiguredTaskAwaitable.ConfiguredTaskAwaiter GetAwaiter() =>
            (_task ?? Task.CompletedTask).ConfigureAwait(false).GetAwaiter();

        public async UniTask<bool> SuppressCancellationThrow()
        {
            try
            {
                await this;

                return false;
            }
            catch (OperationCanceledException)
            {
                return true;
            }
        }

        public static YieldAwaitable Yield() => new YieldAwaitable(CancellationToken.None);

        /// <summary>
        /// The timing is ignored: the continuation runs in the next EngineLoop.Frame whatever
        /// timing is passed, unlike UniTask, which resumes at that player-loop timing.
        /// </summary>
        public static YieldAwaitable Yield(PlayerLoopTiming timing, CancellationToken cancellationToken) =>
            new YieldAwaitable(cancellationToken);

        public static async UniTask WaitUntilCanceled(CancellationToken cancellationToken, PlayerLoopTiming timing)
        {
            while (true)
                await Yield(timing, cancellationToken);
        }

        internal static void RunYielded()
        {
            Action[] continuations = Yielded.ToArray();
            Yielded.Clear();

            foreach (Action continuation in continuations)
                continuation();
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        internal readonly Task<T> Task;

        internal UniTask(Task<T> task)
        {
            Task = task;
        }

        public ConfiguredTaskAwaitable<T>.ConfiguredTaskAwaiter GetAwaiter() => Task.ConfigureAwait(false).GetAwaiter();
    }

    public readonly struct YieldAwaitable : INotifyCompletion
    {
        private readonly CancellationToken _cancellationToken;

        internal YieldAwaitable(CancellationToken cancellationToken)
        {
            _cancellationToken = cancellationToken;
        }

        public bool IsCompleted => false;

        public YieldAwaitable GetAwaiter() => this;

        public void GetResult() => _cancellationToken.ThrowIfCancellationRequested();

        public void OnCompleted(Action continuation) => UniTask.Yielded.Add(continuation);
    }

    public class AsyncUniTaskMethodBuilder<T>
    {
        private AsyncTaskMethodBuilder<T> _builder = AsyncTaskMethodBuilder<T>.Create();

        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T>();

        public UniTask<T> Task => new UniTask<T>(_builder.Task);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine =>
            _builder.Start(ref stateMachine);

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult(T result) => _builder.SetResult(result);

        public void SetException(Exception exception) => _builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public class AsyncUniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder _builder = AsyncTaskMethodBuilder.Create();

        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder();

        public UniTask Task => new UniTask(_builder.Task);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine =>
            _builder.Start(ref stateMachine);

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult() => _builder.SetResult();

        public void SetException(Exception exception) => _builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
