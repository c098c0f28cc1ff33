/*
 * Captures and restores one entity's simulation state: motor pose and base velocity, controller
 * freeze flag and inputs, current health and animator state. GetSnapshot copies these into the
 * struct. RestoreSnapshot writes them back in a fixed order and ends with Physics.SyncTransforms,
 * so physics queries see the restored transforms straight away.
 */
#region

using Code.Game.Entities;
using Code.Game.Gameplay.Player;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Health;
using KinematicCharacterController;
using UnityEngine;

#endregion

namespace Code.OfficeGame.BattleMode.Actions
{
    public struct EntitySnapshot
    {
        public Vector3 Position;

        public Quaternion Rotation;

        public Vector3 BaseVelocity;

        public bool IsFrozen;

        public Vector3 MoveInputVector;

        public Vector3 LookInputVector;

        public HealthData CurrentHealth;

        public AnimatorSnapshot AnimatorSnapshot;

        public static EntitySnapshot GetSnapshot(EntityProperties entity)
        {
            KinematicCharacterMotor motor = entity.KinematicCharacterMotor;
            MovementController movementController = entity.MovementController;

            EntitySnapshot snapshot = new EntitySnapshot
                                      {
                                          Position = motor.TransientPosition,
                                          Rotation = motor.TransientRotation,
                                          BaseVelocity = motor.BaseVelocity,
                                          IsFrozen = movementController.Freeze,
                                          MoveInputVector = movementController.MoveInputVector,
                                          LookInputVector = movementController.LookInputVector,
                                          CurrentHealth = entity.EntityHealth != null
                                                              ? entity.EntityHealth.HealthData
                                                                 .CurrentValue
                                                              : new HealthData(),
                                          AnimatorSnapshot = Actions.AnimatorSnapshot.GetSnapshot(entity.animator)
                                      };

            return snapshot;
        }

        public static void RestoreSnapshot(EntityProperties entity, EntitySnapshot snapshot)
        {
            KinematicCharacterMotor motor = entity.KinematicCharacterMotor;
            MovementController movementController = entity.MovementController;

            // The freeze flag is set before the inputs and the pose.
            movementController.Freeze = snapshot.IsFrozen;

            // Facing is rebuilt from the stored look vector; a near-zero vector cannot feed
            // LookRotation, so the saved rotation is used instead.
            AICharacterInputs inputs = new AICharacterInputs
                                       {
                                           MoveVector = snapshot.MoveInputVector,
                                           Look = snapshot.LookInputVector.sqrMagnitude > 0.0001f
                                                      ? Quaternion.LookRotation(snapshot.LookInputVector,
                                                                                motor.CharacterUp)
                                                      : snapshot.Rotation
                                       };

            movementController.SetInputs(ref inputs);

            // The pose is written after the inputs, so the motor ends at the saved position and
            // rotation.
            motor.SetPositionAndRotation(snapshot.Position, snapshot.Rotation, true);
            motor.BaseVelocity = snapshot.BaseVelocity;

            if (entity.EntityHealth != null)
            {
                entity.EntityHealth.SetHealthData(snapshot.CurrentHealth);
            }

            // The animator is restored last, after the motor is back in place.
            snapshot.AnimatorSnapshot.RestoreTo(entity.animator);

            Physics.SyncTransforms();
        }
    }
}
