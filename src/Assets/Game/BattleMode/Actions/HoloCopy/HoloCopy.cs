/*
 * Runs a copy of a character forward in fixed steps from the origin's current pose, then puts it
 * back. Simulate copies the origin motor pose, the layer-0 animator state and VelocityForward,
 * activates the object and, each frame, splits unscaled time into 1/60 s steps. Each step invokes
 * the caller's action, advances the copy's animator and steps physics. When the action returns
 * true the copy resets to the snapshot and keeps going until the token is cancelled. The finally
 * block resets it again and deactivates it.
 */
using System;
using System.Threading;
using Code.Game.Gameplay.Player;
using Cysharp.Threading.Tasks;
using KinematicCharacterController;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions.HoloCopy
{
    public class HoloCopy : MonoBehaviour
    {
        public MovementController Controller => movementController;
        public Animator Animator => animator;
        
        [SerializeField] private MovementController movementController;
        [SerializeField] private KinematicCharacterMotor motor;
        [SerializeField] private KinematicCharacterMotor originMotor;
        [SerializeField] private Animator animator;
        [SerializeField] private Animator originAnimator;
        private static readonly int VelocityForward = Animator.StringToHash("VelocityForward");
        private Func<HoloCopy, float, bool> _action;
        private Vector3 _initialMotorPosition;
        private Quaternion _initialMotorRotation;
        /// <summary>
        /// Short name hash of the origin's layer-0 state; only layer 0 is copied.
        /// </summary>
        private int _initialAnimationState;
        private float _initialNormalizedTime;

        private void Snapshot()
        {
            _initialMotorPosition = originMotor.TransientPosition;
            _initialMotorRotation = originMotor.TransientRotation;
            
            AnimatorStateInfo stateInfo = originAnimator.GetCurrentAnimatorStateInfo(0);
            _initialAnimationState = stateInfo.shortNameHash;
            _initialNormalizedTime = stateInfo.normalizedTime;
            
            animator.SetFloat(VelocityForward, originAnimator.GetFloat(VelocityForward));
            animator.Play(_initialAnimationState, 0, _initialNormalizedTime);
            animator.Update(0);
        }

        private void ReturnToSnapshot()
        {
            animator.Play(_initialAnimationState, 0, _initialNormalizedTime);
            animator.Update(0);
            
            animator.transform.localPosition = Vector3.zero;
            animator.transform.localRotation = Quaternion.identity;
            
            // Moves the origin motor, not this copy's, back to the captured pose; SyncTransforms
            // makes later physics queries see the new transforms.
            originMotor.SetPositionAndRotation(_initialMotorPosition, _initialMotorRotation, true);
            Physics.SyncTransforms();
        }
        
        public async UniTask Simulate(Func<HoloCopy, float, bool> action, CancellationToken ctx)
        {
            _action = action;
            const float fixedDt = 1f / 60f;
            float accumulator = 0;
            Snapshot();
            
            try
            {
                gameObject.SetActive(true);
                while (!ctx.IsCancellationRequested)
                {
                    await UniTask.Yield(PlayerLoopTiming.Update, ctx);

                    // Example: a 0.04 s frame runs two 1/60 s steps and carries about 0.0067 s
                    // over to the next frame.
                    accumulator += Time.unscaledDeltaTime;

                    while (accumulator >= fixedDt)
                    {
                        accumulator -= fixedDt;
                        // A null action ends the run; the return still passes through the finally
                        // block.
                        if (_action == null) return;
                        bool result = _action.Invoke(this, fixedDt);
                        
                        animator.Update(fixedDt);
                        
                        // Physics.Simulate steps the whole physics scene, not only this copy.
                        Physics.Simulate(fixedDt);
                        Physics.SyncTransforms();

                        if (!result) continue;
                        ReturnToSnapshot();
                    }
                }
            }
            finally
            {
                ReturnToSnapshot();
                gameObject.SetActive(false);
            }
        }
    }
}
