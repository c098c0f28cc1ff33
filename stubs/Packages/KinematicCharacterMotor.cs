// Stand-in for the Kinematic Character Controller package: a motor that asks its controller for rotation
// and velocity once a physics step, then moves by the velocity or to the point given to MoveCharacter.
// No collisions, no grounding, no gravity, no interpolation.
using UnityEngine;

namespace KinematicCharacterController
{
    public interface ICharacterController
    {
        void UpdateRotation(ref Quaternion currentRotation, float deltaTime);

        void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime);
    }

    public class KinematicCharacterMotor : MonoBehaviour
    {
        public ICharacterController CharacterController;

        public Vector3 BaseVelocity;

        private bool _movePositionDirty;

        private Vector3 _movePosition;

        public Vector3 TransientPosition { get; private set; }

        public Quaternion TransientRotation { get; private set; }

        public Vector3 CharacterUp => TransientRotation * Vector3.up;

        private void Awake()
        {
            TransientPosition = transform.position;
            TransientRotation = transform.rotation;
        }

        public void SetRotation(Quaternion rotation, bool bypassInterpolation = true) =>
            SetPositionAndRotation(TransientPosition, rotation, bypassInterpolation);

        /// <summary>
        /// The bypassInterpolation argument is ignored in this stub; in the package, true also
        /// resets the interpolation start.
        /// </summary>
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation, bool bypassInterpolation = true)
        {
            TransientPosition = position;
            TransientRotation = rotation;
            transform.SetPositionAndRotation(position, rotation);
        }

        public void MoveCharacter(Vector3 toPosition)
        {
            _movePositionDirty = true;
            _movePosition = toPosition;
        }

        internal void Simulate(float deltaTime)
        {
            Quaternion rotation = TransientRotation;
            CharacterController?.UpdateRotation(ref rotation, deltaTime);
            CharacterController?.UpdateVelocity(ref BaseVelocity, deltaTime);

            SetPositionAndRotation(_movePositionDirty ? _movePosition : TransientPosition + BaseVelocity * deltaTime, rotation);
            _movePositionDirty = false;
        }
    }
}
