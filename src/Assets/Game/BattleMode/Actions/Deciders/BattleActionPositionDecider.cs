/*
 * Lets the player pick a destination and facing for a battle action by aiming the camera at
 * Environment geometry. MountDecider binds the input callbacks and takes two markers from the
 * MarkerManager. GetDecision then waits, checking each Update, until a Select, Confirm or Cancel
 * callback cancels its token. It returns the chosen position and rotation with whatever result
 * code those callbacks left. Mark moves the live marker to the aimed point or, while Rotation is
 * held, turns both markers toward it. UnmountDecider undoes the mount, and GetDecision throws
 * unless the decider is mounted.
 */
using System;
using System.Threading;
using Code.Infrastructure.Camera;
using Code.Infrastructure.Input;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.Marker;
using Code.Game.Gameplay.Player;
using Cysharp.Threading.Tasks;
using Game.Infrastructure.Input;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public class BattleActionPositionDecider : BattleActionDecider
    {
        private CameraStateMachine _cameraStateMachine;
        private IInputService _inputService;
        /// <summary>
        /// Set only by SelectPosition; GetDecision returns whatever it holds, including a value
        /// left from an earlier decision.
        /// </summary>
        private Vector3 _targetPosition;
        private Quaternion _targetRotation;
        /// <summary>
        /// Last aimed point while not rotating; Vector3.zero means nothing has been aimed at yet.
        /// It is also the pivot for choosing the facing.
        /// </summary>
        private Vector3 _lastViewedPosition = Vector3.zero;
        private LayerMask _navMeshMask;
        /// <summary>
        /// Single-slot buffer, so RaycastNonAlloc keeps one hit without allocating on each call.
        /// </summary>
        private RaycastHit[] _hitBuffer = new RaycastHit[1];

        /// <summary>
        /// Exists only while GetDecision is waiting; the callbacks cancel it to end the wait and
        /// use ?. because input can arrive when no wait is in progress.
        /// </summary>
        private CancellationTokenSource _waitForEnterTokenSource;
        private BattleActionDecisionResultCode _decisionResultCode;
        private bool _rotationChanging = false;
        private MarkerManager _markerManager;

        private PlayerDecisionMarker _playerDecisionMarker;
        private PlayerDecisionMarker _playerLockedDecisionMarker;

        public BattleActionPositionDecider(CameraStateMachine cameraStateMachine, IInputService inputService, MarkerManager markerManager)
        {
            _markerManager = markerManager;
            _cameraStateMachine = cameraStateMachine;
            _inputService = inputService;
            _navMeshMask = LayerMask.GetMask("Environment");
        }

        public override DeciderType DeciderType => DeciderType.Position;

        public override async UniTask<BattleActionDecisionResult> GetDecision()
        {
            if (!IsMounted)
                throw new Exception("Decider is not mounted");
            
            // The code is reset to Deciding on each call, and only Confirm and Cancel change it,
            // so a wait ended by Select returns Deciding.
            _waitForEnterTokenSource = new CancellationTokenSource();
            _decisionResultCode = BattleActionDecisionResultCode.Deciding;
            // SuppressCancellationThrow turns the cancellation into normal completion, so the
            // cleanup and return below run whichever input ended the wait.
            await UniTask.WaitUntilCanceled(_waitForEnterTokenSource.Token, PlayerLoopTiming.Update)
                .SuppressCancellationThrow();
            
            _waitForEnterTokenSource.Dispose();
            _waitForEnterTokenSource = null;
            return new PositionBattleActionDeciderResult
            {
                ResultCode = _decisionResultCode,
                Position = _targetPosition,
                Rotation = _targetRotation
            };
        }
        

        /// <summary>
        /// Hides the live marker, returns both markers to the manager and removes every callback
        /// MountDecider bound; a call while not mounted is ignored.
        /// </summary>
        public override void UnmountDecider()
        {
            if (!IsMounted) return;

            _playerDecisionMarker.Toggle(false);
            _markerManager.ReleaseMarkerInstance(_playerDecisionMarker);
            _markerManager.ReleaseMarkerInstance(_playerLockedDecisionMarker);
            
            _inputService.UnbindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Rotation, ActivateRotationChange);
            _inputService.UnbindActionCancelled(ControlMap.PlayerStateMachine, ControlActions.Rotation, DeactivateRotationChange);
            _inputService.UnbindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Select, SelectPosition);
            _inputService.UnbindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Confirm, ConfirmPosition);
            _inputService.UnbindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Cancel, CancelPosition);
            _inputService.UnbindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Mark, MarkPosition);
            IsMounted = false;
        }

        private void ActivateRotationChange(InputAction.CallbackContext obj)
        {
            _rotationChanging = true;
        }
        
        private void DeactivateRotationChange(InputAction.CallbackContext obj)
        {
            _rotationChanging = false;
        }

        /// <summary>
        /// Rotation is bound on both performed and cancelled, so _rotationChanging follows the
        /// button being held. The live marker shows at once, the locked one only after a Select.
        /// The facing starts at identity, and entityProperties is not used.
        /// </summary>
        public override void MountDecider(EntityProperties entityProperties)
        {
            if (IsMounted) return;
            
            _inputService.BindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Rotation, ActivateRotationChange);
            _inputService.BindActionCancelled(ControlMap.PlayerStateMachine, ControlActions.Rotation, DeactivateRotationChange);
            _inputService.BindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Select, SelectPosition);
            _inputService.BindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Confirm, ConfirmPosition);
            _inputService.BindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Cancel, CancelPosition);
            _inputService.BindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Mark, MarkPosition);
            
            _playerLockedDecisionMarker = _markerManager.GetMarkerInstance();
            _playerDecisionMarker = _markerManager.GetMarkerInstance();
            _playerDecisionMarker.Toggle(true);
            
            _targetRotation = Quaternion.identity;
            IsMounted = true;
        }

        private void CancelPosition(InputAction.CallbackContext obj)
        {
            _decisionResultCode = BattleActionDecisionResultCode.CancelDecision;
            _waitForEnterTokenSource?.Cancel();
        }

        private void ConfirmPosition(InputAction.CallbackContext context)
        {
            _decisionResultCode = BattleActionDecisionResultCode.Decided;
            _waitForEnterTokenSource?.Cancel();
        }

        /// <summary>
        /// Casts from the camera along its forward vector against the Environment layer and ignores
        /// the input when nothing is hit.
        /// </summary>
        private void MarkPosition(InputAction.CallbackContext input)
        {
            Vector3 cameraPosition = _cameraStateMachine.Camera.transform.position;
            Vector3 cameraForward = _cameraStateMachine.Camera.transform.forward;

            int hits = Physics.RaycastNonAlloc(cameraPosition, cameraForward, _hitBuffer, Mathf.Infinity, _navMeshMask);
            if (hits == 0) return;

            var hit = _hitBuffer[0];
            
            // Without Rotation held, the hit point becomes the candidate position.
            if (!_rotationChanging)
            {
                _playerDecisionMarker.MoveMarker(hit.point);
                _lastViewedPosition = hit.point;
                return;
            }
            
            // With Rotation held, the facing points from the candidate position to the aimed
            // point, flattened to the horizontal. Example: candidate (2,0,2) and hit (2,1,5) give
            // direction (0,0,3), so both markers face +Z.
            if (_lastViewedPosition == Vector3.zero) return;

            var targetDirection = hit.point - _lastViewedPosition;
            targetDirection.y = 0f;
            
            _targetRotation = Quaternion.LookRotation(targetDirection.normalized, Vector3.up);
            _playerDecisionMarker.transform.rotation = _targetRotation;
            _playerLockedDecisionMarker.transform.rotation = _targetRotation;
        }

        /// <summary>
        /// Locks the last aimed point as the target, shows the locked marker there and ends the
        /// wait without touching the result code.
        /// </summary>
        private void SelectPosition(InputAction.CallbackContext input)
        {
            _targetPosition = _lastViewedPosition;
            _playerLockedDecisionMarker.MoveMarker(_targetPosition);
            _playerLockedDecisionMarker.Toggle(true);
            _waitForEnterTokenSource?.Cancel();
        }
    }
}
