/*
 * Keeps the entity idle for a fixed 120 ticks. MountAndGetFrames creates the counter. The first
 * Tick blends into the walk blend state and resets the animator position. Every Tick decrements
 * the counter until it reaches zero. Finish does nothing.
 */
#region

using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions.Deciders;

#endregion

namespace Code.OfficeGame.BattleMode.Actions
{
    public class BattleActionWait : BattleAction
    {
        private int EntryStateHash => UnityEngine.Animator.StringToHash("WalkBlend");

        public override void Tick(float tickDelta, EntityProperties entity,
                                  BattleActionDecisionResult battleActionDecisionResult,
                                  BattleActionData battleActionData)
        {
            if (battleActionData is not WaitBattleActionData data)
            {
                battleActionData.Finished = true;

                return;
            }

            // StartedWaiting makes the animator setup run once per wait, not on every tick.
            if (data.StartedWaiting == false)
            {
                data.StartedWaiting = true;

                var animator = entity.animator;

                // Смешиваем в базовую Idle-локомоцию
                animator.CrossFadeInFixedTime(EntryStateHash, 0.5f);

                // Сбрасываем позицию аниматора
                animator.ResetAnimatorPosition();
            }

            // Example: starting from 120, the action finishes on the 120th tick, which is 2 s at
            // 60 ticks per second.
            data.WaitFrames--;

            if (data.WaitFrames <= 0)
            {
                battleActionData.Finished = true;
            }
        }

        public override BattleActionType ActionType => BattleActionType.Wait;

        public override DeciderType DeciderType => DeciderType.AsIs;

        public override BattleActionData MountAndGetFrames(EntityProperties entity,
                                                           BattleActionDecisionResult result)
        {
            WaitBattleActionData data = new WaitBattleActionData
                                        {
                                            WaitFrames = 120
                                        };

            return data;
        }

        public override void Finish(EntityProperties entity, BattleActionData actionData,
                                    BattleActionDecisionResult result)
        {

        }
    }
}
