/*
 * Empty action for BattleActionType.None: it mounts a blank NoneBattleActionData, marks it
 * finished on its first tick, and has nothing to undo in Finish.
 */
#region

using Code.OfficeGame.BattleMode.Actions.Deciders;

#endregion

namespace Code.OfficeGame.BattleMode.Actions
{
    public class BattleActionNone : BattleAction
    {
        public override BattleActionType ActionType => BattleActionType.None;

        public override DeciderType DeciderType => DeciderType.AsIs;

        public override BattleActionData MountAndGetFrames(EntityProperties entity,
                                                           BattleActionDecisionResult result)
        {
            return new NoneBattleActionData();
        }

        public override void Finish(EntityProperties entity, BattleActionData actionData,
                                    BattleActionDecisionResult result)
        {

        }

        public override void Tick(float tickDelta, EntityProperties entity,
                                  BattleActionDecisionResult battleActionDecisionResult,
                                  BattleActionData battleActionData)
        {
            // Finishes on the very first tick, so this action always lasts exactly one tick.
            battleActionData.Finished = true;
        }
    }
}
