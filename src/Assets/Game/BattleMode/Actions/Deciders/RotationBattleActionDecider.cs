/*
 * Lets the player choose a facing for an entity by aiming the camera at Environment geometry.
 * MountDecider records the entity motor's transient position and rotation, binds the input
 * callbacks and takes two markers. Mark turns the live marker to face from the entity toward the
 * aimed point, and Select fixes that facing on the locked marker at the entity's position.
 * GetDecision waits until Select, Confirm or Cancel ends it, then returns the result code with the
 * selected rotation or, without one, the latest aimed or starting rotation. UnmountDecider hides
 * and releases both markers and unbinds the callbacks.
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
    public class RotationBattleActionDecider : BattleActionDecider
    {
        private CameraStateMachine _cameraStateMachine;
        private IInputService _inputService;
        private Quaternion _targetRotation;
        /// <summary>
        /// Set only by SelectRotation and never cleared here, so a selection carries into later
        /// decisions; the default value means nothing has been chosen.
        /// </summary>
        private Quaternion _chosenRotation;
        private LayerMask _navMeshMask;
        private RaycastHit[] _hitBuffer = new RaycastHit[1];

        private CancellationTokenSource _waitForEnterTokenSource;
        private BattleActionDecisionResultCode _decisionResultCode;
        private MarkerManager _markerManager;

        private PlayerDecisionMarker _playerDecisionMarker;
        private PlayerDecisionMarker _playerLockedDecisionMarker;
        /// <summary>
        /// Pivot for aiming; Vector3.zero is treated as unset and makes MarkPosition ignore input.
        /// </summary>
        private Vector3 _entityPosition;

        public RotationBattleActionDecider(CameraStateMachine cameraStateMachine, IInputService inputService, MarkerManager markerManager)
        {
            _markerManager = markerManager;
            _cameraStateMachine = cameraStateMachine;
            _inputService = inputService;
            _navMeshMask = LayerMask.GetMask("Environment");
        }

        public override DeciderType DeciderType => DeciderType.Rotation;

        public override async UniTask<BattleActionDecisionResult> GetDecision()
        {
            if (!IsMounted)
                throw new Exception("Decider is not mounted");

            // Each call resets the code to Deciding; only Confirm and Cancel change it, so a wait
            // ended by Select returns Deciding.
            _waitForEnterTokenSource = new CancellationTokenSource();
            _decisionResultCode = BattleActionDecisionResultCode.Deciding;
            await UniTask.WaitUntilCanceled(_waitForEnterTokenSource.Token, PlayerLoopTiming.Update)
                .SuppressCancellationThrow();

            _waitForEnterTokenSource.Dispose();
            _waitForEnterTokenSource = null;

            // With no selection, _targetRotation is used: either the motor rotation taken at mount
            // or the last direction aimed with Mark.
            if (_chosenRotation == default) _chosenRotation = _targetRotation;
            return new RotationBattleActionDeciderResult
            {
                ResultCode = _decisionResultCode,
                Rotation = _chosenRotation
            };
        }

        public override void UnmountDecider()
        {
            if (!IsMounted) return;

            _playerDecisionMarker.Toggle(false);
            _markerManager.ReleaseMarkerInstance(_playerDecisionMarker);
            _playerLockedDecisionMarker.Toggle(false);
            _markerManager.ReleaseMarkerInstance(_playerLockedDecisionMarker);
            
            _inputService.UnbindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Select, SelectRotation);
            _inputService.UnbindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Confirm, ConfirmRotation);
            _inputService.UnbindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Cancel, CancelRotation);
            _inputService.UnbindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Mark, MarkPosition);
            IsMounted = false;
        }

        /// <summary>
        /// The motor's transient pose is read once here; later movement of the entity is not
        /// tracked while mounted. A second call while mounted is ignored.
        /// </summary>
        public override void MountDecider(EntityProperties entityProperties)
        {
            if (IsMounted) return;
            _inputService.BindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Select, SelectRotation);
            _inputService.BindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Confirm, ConfirmRotation);
            _inputService.BindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Cancel, CancelRotation);
            _inputService.BindActionPerformed(ControlMap.PlayerStateMachine, ControlActions.Mark, MarkPosition);
            
            _playerLockedDecisionMarker = _markerManager.GetMarkerInstance();
            _playerDecisionMarker = _markerManager.GetMarkerInstance();
            _playerDecisionMarker.Toggle(true);
            _targetRotation = entityProperties.KinematicCharacterMotor.TransientRotation;
            _entityPosition = entityProperties.KinematicCharacterMotor.TransientPosition;
            IsMounted = true;
        }

        private void CancelRotation(InputAction.CallbackContext obj)
        {
            _decisionResultCode = BattleActionDecisionResultCode.CancelDecision;
            _waitForEnterTokenSource?.Cancel();
        }

        private void ConfirmRotation(InputAction.CallbackContext input)
        {
            _decisionResultCode = BattleActionDecisionResultCode.Decided;
            _waitForEnterTokenSource?.Cancel();
        }

        private void MarkPosition(InputAction.CallbackContext input)
        {
            Vector3 cameraPosition = _cameraStateMachine.Camera.transform.position;
            Vector3 cameraForward = _cameraStateMachine.Camera.transform.forward;

            int hits = Physics.RaycastNonAlloc(cameraPosition, cameraForward, _hitBuffer, Mathf.Infinity, _navMeshMask);
            // A missed raycast or an unset entity position leaves the aim and markers unchanged.
            if (hits == 0 || _entityPosition == Vector3.zero) return;

            var hit = _hitBuffer[0];

            var hitPoint = hit.point;
            // Flattening the hit to the entity's height keeps the facing horizontal. Example:
            // entity at (0,1,0) and hit (3,0,4) give direction (3,0,4), a pure yaw with no pitch.
            hitPoint.y = _entityPosition.y;
            
            var directionToMark = hitPoint - _entityPosition;

            _targetRotation = Quaternion.LookRotation(directionToMark.normalized, Vector3.up);
            _playerDecisionMarker.transform.rotation = _targetRotation;
            // The live marker sits on the aimed point, while SelectRotation puts the locked one at
            // the entity.
            _playerDecisionMarker.transform.position = hit.point;
        }

        /// <summary>
        /// Locks the current aim: shows the locked marker at the entity with that facing, stores it
        /// as the chosen rotation and ends the wait.
        /// </summary>
        private void SelectRotation(InputAction.CallbackContext input)
        {
            _playerLockedDecisionMarker.MoveMarker(_entityPosition);
            _playerLockedDecisionMarker.transform.rotation = _targetRotation;
            _playerLockedDecisionMarker.Toggle(true);
            
            _chosenRotation = _targetRotation;
            _waitForEnterTokenSource?.Cancel();
        }
    }
}
