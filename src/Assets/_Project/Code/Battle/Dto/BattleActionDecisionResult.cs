/*
 * Results a decider hands to an action: a shared ActionType and ResultCode, plus a subclass
 * carrying a target position and rotation, a rotation, a frame count, or nothing. GetSnapshot
 * copies every field into a new instance. RestoreSnapshot writes a snapshot back into the existing
 * object, so anyone holding a reference to it sees the restored values. Positions, rotations and
 * frame counts are value types, so copies share nothing with their source.
 */
#region

using UnityEngine;

#endregion

namespace Code.OfficeGame.BattleMode.Actions
{
    public abstract class BattleActionDecisionResult
    {
        public BattleActionType ActionType;

        public BattleActionDecisionResultCode ResultCode;

        /// <summary>
        /// Создает глубокий клон текущего состояния результата
        /// </summary>
        public abstract BattleActionDecisionResult GetSnapshot();

        /// <summary>
        /// Перезаписывает значения текущего объекта данными из переданного клона
        /// </summary>
        public abstract void RestoreSnapshot(BattleActionDecisionResult snapshot);
    }

    /// <summary>
    /// Consumed by BattleActionMove: Position is the destination and Rotation is the facing held at
    /// the end.
    /// </summary>
    public class PositionBattleActionDeciderResult : BattleActionDecisionResult
    {
        public Vector3 Position;

        public Quaternion Rotation;

        public override BattleActionDecisionResult GetSnapshot()
        {
            PositionBattleActionDeciderResult snapshot = new PositionBattleActionDeciderResult
                                                         {
                                                             Position = Position,
                                                             Rotation = Rotation,
                                                             ActionType = ActionType,
                                                             ResultCode = ResultCode
                                                         };

            return snapshot;
        }

        public override void RestoreSnapshot(BattleActionDecisionResult snapshot)
        {
            // A snapshot of another subclass is silently ignored and this object stays unchanged.
            if (snapshot is not PositionBattleActionDeciderResult typedSnapshot)
                return;

            Position = typedSnapshot.Position;
            Rotation = typedSnapshot.Rotation;
            ActionType = typedSnapshot.ActionType;
            ResultCode = typedSnapshot.ResultCode;
        }
    }

    public class RotationBattleActionDeciderResult : BattleActionDecisionResult
    {
        public Quaternion Rotation;

        public override BattleActionDecisionResult GetSnapshot()
        {
            return new RotationBattleActionDeciderResult
                   {
                       Rotation = Rotation,
                       ActionType = ActionType,
                       ResultCode = ResultCode
                   };
        }

        public override void RestoreSnapshot(BattleActionDecisionResult snapshot)
        {
            // Same rule as the position result: a snapshot of the wrong type changes nothing.
            if (snapshot is not RotationBattleActionDeciderResult typedSnapshot) return;
            Rotation = typedSnapshot.Rotation;
            ActionType = typedSnapshot.ActionType;
            ResultCode = typedSnapshot.ResultCode;
        }
    }

    public class FrameBattleActionDeciderResult : BattleActionDecisionResult
    {
        public int FrameCount;

        public override BattleActionDecisionResult GetSnapshot()
        {
            FrameBattleActionDeciderResult snapshot =
                new FrameBattleActionDeciderResult
                {
                    FrameCount = FrameCount,
                    ActionType = ActionType,
                    ResultCode = ResultCode
                };

            return snapshot;
        }

        public override void RestoreSnapshot(BattleActionDecisionResult snapshot)
        {
            // A wrong-typed snapshot leaves FrameCount and the base fields untouched.
            if (snapshot is not FrameBattleActionDeciderResult typedSnapshot)
                return;

            FrameCount = typedSnapshot.FrameCount;
            ActionType = typedSnapshot.ActionType;
            ResultCode = typedSnapshot.ResultCode;
        }
    }

    public class AsIsBattleActionDeciderResult : BattleActionDecisionResult
    {
        public override BattleActionDecisionResult GetSnapshot()
        {
            AsIsBattleActionDeciderResult snapshot = new AsIsBattleActionDeciderResult
                                                     {
                                                         ActionType = ActionType,
                                                         ResultCode = ResultCode
                                                     };

            return snapshot;
        }

        /// <summary>
        /// Has no type check, since only base fields are copied; any subclass is accepted, and a
        /// null snapshot throws.
        /// </summary>
        public override void RestoreSnapshot(BattleActionDecisionResult snapshot)
        {
            ActionType = snapshot.ActionType;
            ResultCode = snapshot.ResultCode;
        }
    }
}
