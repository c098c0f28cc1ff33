/*
 * Plays a stagger reaction. On the first tick it crossfades into the Stugger state with root
 * motion off. Each tick it may push the motor along a knockback vector while turning it to face
 * back along that vector. After TotalFrames ticks it jumps the animator to the walk blend and
 * finishes. Frame counts come from the BattleActionParameters whose ActionType is Stugger, found
 * once in the constructor. MountAndGetFrames sets no knockback values, so knockback only happens
 * if other code fills those fields.
 */
#region

using System.Linq;
using Code.Game.Entities;
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using UnityEngine;

#endregion

namespace Code.OfficeGame.BattleMode.Actions
{
    public class BattleActionStugger : BattleAction
    {
        private BattleActionParameters _actionParameters;

        private int EntryStateHash => Animator.StringToHash("WalkBlend");

        private int StuggerStateHash => Animator.StringToHash("Stugger");

        public BattleActionStugger(MultipleConfig<BattleActionParameters> actionConfigs)
        {
            // SingleOrDefault throws if more than one config has this type, and yields null if
            // none does.
            _actionParameters = actionConfigs.Configs.SingleOrDefault(x => x.ActionType == ActionType);
        }

        public override BattleActionType ActionType => BattleActionType.Stugger;

        public override DeciderType DeciderType => DeciderType.AsIs;

        public override BattleActionData MountAndGetFrames(EntityProperties entity,
                                                           BattleActionDecisionResult result)
        {
            return new StuggerActionData
                   {
                       TotalFrames = _actionParameters.TotalFrames,
                       TransitionFrames = _actionParameters.TransitionFrames,
                       Finished = false
                   };
        }

        public override void Finish(EntityProperties entity, BattleActionData actionData,
                                    BattleActionDecisionResult result)
        {
            entity.KinematicCharacterMotor.BaseVelocity = Vector3.zero;
            entity.MovementController.Freeze = true;
        }

        public override void Tick(float tickDelta, EntityProperties entity,
                                  BattleActionDecisionResult battleActionDecisionResult,
                                  BattleActionData battleActionData)
        {
            if (battleActionData is not StuggerActionData data)
            {
                Debug.Log($"WrongData {battleActionData.GetType()}");
                battleActionData.Finished = true;
                return;
            }

            // CurrentFrame 0 marks the first tick. Frame counts of zero or less fall back to the
            // config, which covers data built without MountAndGetFrames.
            if (data.CurrentFrame == 0)
            {
                if (data.TotalFrames <= 0) data.TotalFrames = _actionParameters.TotalFrames;
                if (data.TransitionFrames <= 0) data.TransitionFrames = _actionParameters.TransitionFrames;
            
                // Example: 6 transition frames give a 0.1 s crossfade.
                float transitionSeconds = data.TransitionFrames * (1f / 60f);
            
                entity.SyncRootMotionToMotor(true);
                entity.animator.applyRootMotion = false; 
                entity.animator.CrossFadeInFixedTime(StuggerStateHash, transitionSeconds);
            }

            // РУЧНОЕ ПЕРЕМЕЩЕНИЕ ПРИ ОТБРАСЫВАНИИ
            if (data.KnockbackDistance > 0f && data.KnockbackSpeed > 0f &&
                data.KnockbackDirection.sqrMagnitude > 0.0001f)
            {
                // Сколько отскакиваем за этот тик
                float stepDistance = Mathf.Min(data.KnockbackSpeed * tickDelta, data.KnockbackDistance);

                // РАЗВОРОТ: поворачиваемся лицом против направления отбрасывания
                Quaternion targetRotation =
                    Quaternion.LookRotation(-data.KnockbackDirection, Vector3.up);

                // The fraction of the remaining distance covered this tick. It is 1 on the final
                // step, so the rotation lands exactly on the target. Example: 1 unit left and a
                // 0.25 step give a slerp 25% of the way.
                float lerpT = stepDistance / data.KnockbackDistance;
                Quaternion newRot = Quaternion.Slerp(entity.KinematicCharacterMotor.TransientRotation, targetRotation,
                                                     lerpT);
                entity.KinematicCharacterMotor.SetRotation(newRot);

                // ПОЗИЦИЯ
                data.KnockbackDistance -= stepDistance;
                Vector3 movement = data.KnockbackDirection * stepDistance;

                entity.KinematicCharacterMotor.MoveCharacter(
                                                             entity.KinematicCharacterMotor.TransientPosition +
                                                             movement
                                                            );
            }

            // The counter advances whether or not knockback ran, so with TotalFrames 10 the action
            // ends on the 10th tick even if distance is left.
            data.CurrentFrame++;

            if (data.CurrentFrame >= data.TotalFrames)
            {
                // Синхронизируем root motion с мотором
                entity.SyncRootMotionToMotor(true);
                // Возвращаем аниматор в обычное состояние без скачка анимации
                entity.animator.Play(EntryStateHash, 0, 0f);
                // Evaluates the newly played state at once instead of waiting for the animator's
                // next update.
                entity.animator.Update(0f);

                battleActionData.Finished = true;
            }
        }
    }
}
