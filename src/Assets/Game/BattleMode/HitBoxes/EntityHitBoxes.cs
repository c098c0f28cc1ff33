/*
 * Declares EntityHitBoxes, a MonoBehaviour component with no fields or methods.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.HitBoxes
{
    public class EntityHitBoxes : MonoBehaviour
    {
    }
}
