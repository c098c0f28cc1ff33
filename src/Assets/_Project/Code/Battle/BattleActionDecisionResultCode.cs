/*
 * Outcome of a decision: Deciding keeps previewing, Decided gets played, and CancelDecision is
 * skipped.
 */
namespace Code.OfficeGame.BattleMode.Actions
{
    public enum BattleActionDecisionResultCode
    {
        Deciding,
        Decided,
        CancelDecision
    }
}
