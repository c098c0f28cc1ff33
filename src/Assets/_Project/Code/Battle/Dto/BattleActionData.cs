/*
 * Per-run state of battle actions: the base holds a Finished flag, a total frame count and the
 * current frame. Each subclass adds the fields one kind of action needs, such as path corners for
 * movement, a frame count for waiting, or knockback distance, speed and direction.
 */
#region

using UnityEngine;

#endregion

namespace Code.OfficeGame.BattleMode.Actions
{
    public abstract class BattleActionData
    {
        public bool Finished;

        public int TotalFrames;

        public int CurrentFrame;
    }

    public class MovementBattleActionData : BattleActionData
    {
        public bool IsRotateOnly;

        public Vector3[] Corners;

        public int CurrentCornerIndex;

        public bool WasStarted;
    }

    public class NoneBattleActionData : BattleActionData
    {
    }

    public class WaitBattleActionData : BattleActionData
    {
        public int WaitFrames;

        public bool StartedWaiting;
    }

    public class StuggerActionData : BattleActionData
    {
        public int TransitionFrames;

        public float KnockbackDistance;

        public float KnockbackSpeed;

        public Vector3 KnockbackDirection;
    }
}
