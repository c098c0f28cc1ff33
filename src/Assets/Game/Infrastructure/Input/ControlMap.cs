/*
 * Names the action maps; InputService searches the input asset for a map named exactly like the
 * member, here "PlayerStateMachine".
 */
namespace Game.Infrastructure.Input
{
    public enum ControlMap
    {
        PlayerStateMachine
    }
}
