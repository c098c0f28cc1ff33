/*
 * Base for battle-action deciders. A caller mounts one for an entity, awaits GetDecision for a
 * result, and then unmounts it; subclasses keep IsMounted in step.
 */
using Cysharp.Threading.Tasks;

namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public abstract class BattleActionDecider
    {
        protected bool IsMounted;
        
        public abstract DeciderType DeciderType { get; }

        public abstract UniTask<BattleActionDecisionResult> GetDecision();
        public abstract void UnmountDecider();
        public abstract void MountDecider(EntityProperties entityProperties);

    }
}
