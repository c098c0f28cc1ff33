/*
 * Asset holding an attack's tuning: the frame window in which the given body part's hitbox is
 * active, damage, stagger frames, and the knockback speed, distance and local direction.
 */
using Code.OfficeGame.BattleMode.HitBoxes;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions.Attacks
{
    [CreateAssetMenu(fileName = "AttackActionConfig", menuName = "Configs/AttackAction")]
    public class AttackActionConfig : BattleActionParameters
    {
        public int HitboxStartFrame;
        public int HitboxEndFrame;
        public HitBoxPartType AttackingBodyPart;
        public int StuggerFrames;
        public int Damage;
        public float KnockbackSpeed = 6;
        public float KnockbackDistance = 2;
        public Vector3 LocalKnockbackDirection = Vector3.forward;
    }
}
