/*
 * Component gathering an entity's battle references (animator, movement controller, motor, hit
 * boxes, preview visuals, health and team), so actions and snapshots reach them through one
 * object.
 */
using System.Collections.Generic;
using Code.Game.Gameplay.Player;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Effects;
using Code.OfficeGame.BattleMode.HitBoxes;
using KinematicCharacterController;
using Unity.VisualScripting;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class EntityProperties : MonoBehaviour
    {
        public Animator animator;

        public BattleActionType[] battleActionTypes;

        public MovementController MovementController;

        public KinematicCharacterMotor KinematicCharacterMotor;

        public EntityHitBoxes EntityHitBoxes;

        public EntityPreviewVisuals EntityPreviewVisuals;

        public Health.EntityHealth EntityHealth;

        public Game.OfficeGame.Entities.EntityTeamData TeamData;

        /// <summary>
        /// Each instance starts with its own empty effect list.
        /// </summary>
        [DoNotSerialize]
        public List<Effect> Effects = new List<Effect>();
    }
}
