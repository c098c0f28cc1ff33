/*
 * Moves the entity's motor to the pose the animator's transform has reached, then puts the
 * animator back at zero local offset, so motion played on the animator ends up on the motor.
 */
#region

using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions;
using UnityEngine;

#endregion

namespace Code.Game.Entities
{
    public static class EntityPropertiesExtensions
    {
        public static void SyncRootMotionToMotor(this EntityProperties entity, bool bypassInterpolation)
        {
            Transform animatorTransform = entity.animator.transform;

            entity.KinematicCharacterMotor.SetPositionAndRotation(animatorTransform.position,
                                                                  animatorTransform.rotation,
                                                                  bypassInterpolation);
            // This runs after the pose is read, because resetting first would lose the offset that
            // is being copied to the motor.
            entity.animator.ResetAnimatorPosition();
        }
    }
}
