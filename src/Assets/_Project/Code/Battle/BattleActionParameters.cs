/*
 * Asset holding the animation clip and frame counts for one battle action type; actions look up
 * their entry by ActionType.
 */
#region

using Code.Infrastructure.Generators;
using UnityEngine;

#endregion

namespace Code.OfficeGame.BattleMode.Actions
{
    [Config("Configs/BattleAction",
            minimize: true)]
    [CreateAssetMenu(fileName = "BattleActionConfig", menuName = "Configs/BattleAction")]
    public class BattleActionParameters : ScriptableObject
    {
        public BattleActionType ActionType;

        public AnimationClip AnimationClip;

        public int TotalFrames;

        public int TransitionFrames;

        /// <summary>
        /// Hashed from the clip's name, so it only matches an animator state with the same name as
        /// the clip.
        /// </summary>
        public int StateHash => Animator.StringToHash(AnimationClip.name);
    }
}
