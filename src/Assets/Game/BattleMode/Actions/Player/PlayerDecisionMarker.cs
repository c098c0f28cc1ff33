/*
 * Marker that is shown or hidden by activating its GameObject and placed by setting its world
 * position.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions.Player
{
    public class PlayerDecisionMarker : MonoBehaviour
    {
        public void Toggle(bool onOff)
        {
            gameObject.SetActive(onOff);
        }

        public void MoveMarker(Vector3 position)
        {
            transform.position = position;
        }
    }
}
