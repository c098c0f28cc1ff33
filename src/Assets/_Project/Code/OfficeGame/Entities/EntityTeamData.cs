/*
 * Declares EntityTeamData, a class with no fields or methods.
 */
namespace Code.Game.OfficeGame.Entities
{
    public class EntityTeamData
    {
    }
}
