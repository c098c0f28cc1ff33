/*
 * Runs the entity's battle turn in Start. It builds the input service, camera state machine and
 * marker manager, then three deciders keyed by DeciderType and four actions keyed by
 * BattleActionType. For each type in the entity's list, in order, it awaits a decision and plays
 * the action only when the result is Decided. While the decider still reports Deciding, each
 * interim result restarts a looping preview on the holo copy. At most one preview runs at a time,
 * and it is cancelled and awaited before the next one starts and before Decide returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Code.Infrastructure.Camera;
using Code.Infrastructure.Input;
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.Actions.HoloCopy;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.Marker;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Code.OfficeGame.BattleMode
{
    public class BattleModeEntryPoint : MonoBehaviour
    {
        /// <summary>
        /// Fixed step for playing an action, used whatever the real frame time is.
        /// </summary>
        private const float FrameDelta = 1f / 60f;

        public Camera Camera;

        public InputActionAsset InputActions;

        public PlayerDecisionMarkerConfig MarkerConfig;

        public BattleActionParameters[] ActionConfigs;

        public EntityProperties Entity;

        public HoloCopy HoloCopy;

        private Dictionary<DeciderType, BattleActionDecider> _deciders;

        /// <summary>
        /// Null whenever no preview is running; StopPreview relies on that.
        /// </summary>
        private CancellationTokenSource _previewTokenSource;

        /// <summary>
        /// Task of the running preview, which StopPreview awaits so that its cleanup finishes.
        /// </summary>
        private UniTask _preview;

        /// <summary>
        /// Returns to the engine at the first pending await; the rest of the loop continues across
        /// later frames.
        /// </summary>
        private async void Start()
        {
            InputService inputService = new InputService(InputActions);
            CameraStateMachine cameraStateMachine = new CameraStateMachine(Camera);
            MarkerManager markerManager = new MarkerManager(MarkerConfig);

            // ToDictionary throws if two deciders share a DeciderType.
            _deciders = new BattleActionDecider[]
                        {
                            new AsIsBattleActionDecider(),
                            new BattleActionPositionDecider(cameraStateMachine, inputService, markerManager),
                            new RotationBattleActionDecider(cameraStateMachine, inputService, markerManager)
                        }.ToDictionary(x => x.DeciderType);

            Dictionary<BattleActionType, BattleAction> actions = new BattleAction[]
                {
                    new BattleActionNone(),
                    new BattleActionMove(),
                    new BattleActionWait(),
                    new BattleActionStugger(new MultipleConfig<BattleActionParameters>(ActionConfigs))
                }.ToDictionary(x => x.ActionType);

            // A type that is in the list but not among the four actions makes the dictionary
            // lookup throw.
            foreach (BattleActionType actionType in Entity.battleActionTypes)
            {
                BattleAction action = actions[actionType];
                BattleActionDecisionResult result = await Decide(action);
                Debug.Log($"{actionType}: {result.ResultCode}");

                // Cancelled decisions skip Play, and the loop moves on to the next type.
                if (result.ResultCode != BattleActionDecisionResultCode.Decided)
                    continue;

                await Play(action, result);
                Debug.Log($"{actionType}: finished");
            }
        }

        private async UniTask<BattleActionDecisionResult> Decide(BattleAction action)
        {
            BattleActionDecider decider = _deciders[action.DeciderType];
            // Mounted before the first request and unmounted only after the last preview has
            // stopped.
            decider.MountDecider(Entity);

            BattleActionDecisionResult result = await decider.GetDecision();
            // Every result, interim or final, carries the action type it was made for.
            result.ActionType = action.ActionType;

            while (result.ResultCode == BattleActionDecisionResultCode.Deciding)
            {
                // Asked before the running preview is stopped, so that no press is lost meanwhile.
                UniTask<BattleActionDecisionResult> decision = decider.GetDecision();

                // The previous preview has finished its restore before a new one takes a fresh
                // snapshot of the entity.
                await StopPreview();
                _previewTokenSource = new CancellationTokenSource();
                _preview = Preview(action, result.GetSnapshot(), _previewTokenSource.Token);

                result = await decision;
                result.ActionType = action.ActionType;
            }

            // Runs for both Decided and cancelled results, so Play never starts while a preview is
            // still changing the entity.
            await StopPreview();
            decider.UnmountDecider();

            return result;
        }

        private async UniTask StopPreview()
        {
            // Makes a second call, or a call with no preview running, do nothing.
            if (_previewTokenSource == null)
                return;

            _previewTokenSource.Cancel();
            // Waits for the preview to restore the entity and hide its visuals before the source
            // is disposed.
            await _preview;
            _previewTokenSource.Dispose();
            _previewTokenSource = null;
        }

        private async UniTask Preview(BattleAction action, BattleActionDecisionResult result, CancellationToken token)
        {
            // Entity state before the preview; every finished run resets to it, and so does the
            // end of the preview.
            EntitySnapshot snapshot = EntitySnapshot.GetSnapshot(Entity);
            Entity.EntityPreviewVisuals.ShowPreviewState();
            BattleActionData data = action.MountAndGetFrames(Entity, result);

            // The callback returns true on the tick a run finishes, after the entity is reset and
            // the action mounted again, so the preview loops. It returns false otherwise.
            await HoloCopy.Simulate((holo, delta) =>
            {
                action.Tick(delta, Entity, result, data);

                if (!data.Finished)
                    return false;

                EntitySnapshot.RestoreSnapshot(Entity, snapshot);
                data = action.MountAndGetFrames(Entity, result);

                // Cancellation ends the await without throwing, so the restore and hide below
                // always run.
                return true;
            }, token).SuppressCancellationThrow();

            EntitySnapshot.RestoreSnapshot(Entity, snapshot);
            Entity.EntityPreviewVisuals.HidePreviewState();
        }

        private async UniTask Play(BattleAction action, BattleActionDecisionResult result)
        {
            BattleActionData data = action.MountAndGetFrames(Entity, result);

            // Checked before each tick, so an action that is already finished when mounted gets no
            // tick and goes straight to Finish.
            while (!data.Finished)
            {
                // Yields one frame before each step, so one step runs per frame.
                await UniTask.Yield();
                action.Tick(FrameDelta, Entity, result, data);
                Entity.animator.Update(FrameDelta);
                Physics.Simulate(FrameDelta);
                Physics.SyncTransforms();
            }

            action.Finish(Entity, data, result);
        }
    }
}
