/*
 * Decider that needs no player input: it yields one player-loop frame and then always reports
 * Decided. Mounting and unmounting do nothing, so IsMounted is never set.
 */
using Cysharp.Threading.Tasks;

namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public class AsIsBattleActionDecider : BattleActionDecider
    {
        public override DeciderType DeciderType => DeciderType.AsIs;

        public override async UniTask<BattleActionDecisionResult> GetDecision()
        {
            await UniTask.Yield();
            return new AsIsBattleActionDeciderResult { ResultCode = BattleActionDecisionResultCode.Decided };
        }

        public override void UnmountDecider()
        {
        }

        public override void MountDecider(EntityProperties entityProperties)
        {
        }
    }
}
