/*
 * Kinds of decider; the entry point picks each action's decider by this value.
 */
namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public enum DeciderType
    {
        AsIs,
        Position,
        Rotation
    }
}
