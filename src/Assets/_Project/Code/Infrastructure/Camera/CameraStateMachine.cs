/*
 * Wraps one camera, set once in the constructor and read through a getter.
 */
namespace Code.Infrastructure.Camera
{
    public class CameraStateMachine
    {
        public CameraStateMachine(UnityEngine.Camera camera)
        {
            Camera = camera;
        }

        public UnityEngine.Camera Camera { get; }
    }
}
