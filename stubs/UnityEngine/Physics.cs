// Stand-in for UnityEngine's physics: axis-aligned box colliders hit by rays, named layers, and a
// simulation step that moves every active character motor. No rigidbodies, no collisions between bodies.
using System;
using System.Collections.Generic;
using System.Linq;
using KinematicCharacterController;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly List<string> LayerNames = new List<string> { "Default" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>
        /// An unknown name is added as a new layer and its index is returned here, unlike Unity,
        /// which returns -1.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!LayerNames.Contains(layerName))
                LayerNames.Add(layerName);

            return LayerNames.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) =>
            layerNames.Aggregate(0, (mask, layerName) => mask | 1 << NameToLayer(layerName));
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
    }

    public class BoxCollider : Component
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
    }

    public class Camera : Behaviour
    {
    }

    public static class Physics
    {
        /// <summary>
        /// Only box colliders are tested, using position, center and size while ignoring rotation
        /// and scale, and hits come back nearest first; a ray that starts inside a box hits it at
        /// distance zero, unlike Unity.
        /// </summary>
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance,
                                          int layerMask)
        {
            Vector3 unit = direction.normalized;

            RaycastHit[] hits = Object.FindObjectsOfType<BoxCollider>()
                                      .Where(x => (layerMask & 1 << x.gameObject.layer) != 0)
                                      .Select(x => Distance(x, origin, unit))
                                      .Where(x => x <= maxDistance)
                                      .OrderBy(x => x)
                                      .Take(results.Length)
                                      .Select(x => new RaycastHit { point = origin + unit * x.Value })
                                      .ToArray();

            hits.CopyTo(results, 0);

            return hits.Length;
        }

        public static void Simulate(float step)
        {
            foreach (KinematicCharacterMotor motor in Object.FindObjectsOfType<KinematicCharacterMotor>())
                motor.Simulate(step);
        }

        public static void SyncTransforms()
        {
        }

        private static float? Distance(BoxCollider box, Vector3 origin, Vector3 direction)
        {
            Vector3 min = box.transform.position + box.center - box.size / 2f;
            Vector3 max = min + box.size;
            float enter = 0f;
            float exit = float.PositiveInfinity;

            Clip(origin.x, direction.x, min.x, max.x, ref enter, ref exit);
            Clip(origin.y, direction.y, min.y, max.y, ref enter, ref exit);
            Clip(origin.z, direction.z, min.z, max.z, ref enter, ref exit);

            return enter <= exit ? enter : null;
        }

        // Narrows [enter, exit], the part of the line origin + t * direction that lies between min and max.
        internal static void Clip(float origin, float direction, float min, float max, ref float enter, ref float exit)
        {
            if (direction == 0f)
            {
                if (origin < min || origin > max)
                    exit = float.NegativeInfinity;

                return;
            }

            float first = (min - origin) / direction;
            float second = (max - origin) / direction;
            enter = Math.Max(enter, Math.Min(first, second));
            exit = Math.Min(exit, Math.Max(first, second));
        }
    }
}
