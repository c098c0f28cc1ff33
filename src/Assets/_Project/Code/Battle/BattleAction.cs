/*
 * Base of a battle action, tagged with an action type and a decider type. MountAndGetFrames sets
 * the action up for an entity from a decision result and returns a BattleActionData. Tick and
 * Finish both take a BattleActionData of that type, together with an entity and a decision result,
 * and Tick also receives the step's time delta.
 */
#region

using Code.OfficeGame.BattleMode.Actions.Deciders;

#endregion

namespace Code.OfficeGame.BattleMode.Actions
{
    public abstract class BattleAction
    {
        public abstract BattleActionType ActionType { get; }

        public abstract DeciderType DeciderType { get; }

        public abstract BattleActionData MountAndGetFrames(EntityProperties entity,
                                                           BattleActionDecisionResult result);

        public abstract void Tick(float tickDelta, EntityProperties entity,
                                  BattleActionDecisionResult battleActionDecisionResult,
                                  BattleActionData battleActionData);

        public abstract void Finish(EntityProperties entity, BattleActionData actionData,
                                    BattleActionDecisionResult result);
    }
}
