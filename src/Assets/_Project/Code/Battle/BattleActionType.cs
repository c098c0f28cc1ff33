/*
 * Kinds of battle action; the entry point holds one action object per value, and Program parses
 * the values by name.
 */
namespace Code.OfficeGame.BattleMode.Actions
{
    public enum BattleActionType
    {
        None,
        Move,
        Wait,
        Stugger
    }
}
