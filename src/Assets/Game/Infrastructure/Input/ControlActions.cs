/*
 * Names the input actions; InputService looks each one up by its ToString, so every member must
 * match an action name in the asset's map.
 */
namespace Game.Infrastructure.Input
{
    public enum ControlActions
    {
        Rotation,
        Select,
        Confirm,
        Cancel,
        Mark
    }
}
