/*
 * Declares HitBoxPartType, an enum with no named values at all.
 */
namespace Code.OfficeGame.BattleMode.HitBoxes
{
    public enum HitBoxPartType
    {
    }
}
