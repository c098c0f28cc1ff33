/*
 * Declares Effect, a class with no fields, methods or behaviour.
 */
namespace Code.OfficeGame.BattleMode.Effects
{
    public class Effect
    {
    }
}
