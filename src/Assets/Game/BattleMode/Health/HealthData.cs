/*
 * Declares HealthData, a value type with no fields or methods.
 */
namespace Code.OfficeGame.BattleMode.Health
{
    public struct HealthData
    {
    }
}
