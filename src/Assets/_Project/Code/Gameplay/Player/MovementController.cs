/*
 * Character controller for a KinematicCharacterMotor: Awake registers it with the motor, and
 * SetInputs stores a move vector and a look direction taken from AI inputs. The motor's update
 * then calls UpdateRotation and UpdateVelocity, which turn those inputs into a facing and a
 * velocity. Freeze stops both turning and moving.
 */
#region

using KinematicCharacterController;
using UnityEngine;

#endregion

namespace Code.Game.Gameplay.Player
{
    public class MovementController : MonoBehaviour, ICharacterController
    {
        public KinematicCharacterMotor Motor;

        public float MaxStableMoveSpeed = 10f;

        public bool Freeze;

        public Vector3 InternalVelocityAdd;

        public Vector3 MoveInputVector;

        public Vector3 LookInputVector;

        private void Awake()
        {
            // Motor must be assigned before Awake; if it is null, this throws
            // NullReferenceException.
            Motor.CharacterController = this;
        }

        public void SetInputs(ref AICharacterInputs inputs)
        {
            MoveInputVector = inputs.MoveVector;
            LookInputVector = inputs.Look * Vector3.forward;
        }

        public void UpdateRotation(ref Quaternion currentRotation, float deltaTime)
        {
            // With no look direction the current rotation is kept, which also keeps LookRotation
            // from getting a zero vector.
            if (Freeze || LookInputVector.sqrMagnitude <= 0f)
                return;

            currentRotation = Quaternion.LookRotation(LookInputVector, Motor.CharacterUp);
        }

        public void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
        {
            // Frozen gives zero velocity. Otherwise, for example, a MoveInputVector of (0.5, 0, 0)
            // at a MaxStableMoveSpeed of 10 gives 5 units per second along x, plus any
            // InternalVelocityAdd.
            currentVelocity = Freeze ? Vector3.zero : MoveInputVector * MaxStableMoveSpeed + InternalVelocityAdd;
            // Cleared after every velocity update, so an added velocity lasts one update, and one
            // added while frozen is dropped.
            InternalVelocityAdd = Vector3.zero;
        }
    }
}
