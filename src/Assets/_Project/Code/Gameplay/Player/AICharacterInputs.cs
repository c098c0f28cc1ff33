/*
 * Carries a move vector and a look rotation together as one value.
 */
#region

using UnityEngine;

#endregion

namespace Code.Game.Gameplay.Player
{
    public struct AICharacterInputs
    {
        public Vector3 MoveVector;

        public Quaternion Look;
    }
}
