// Stand-in for UnityEngine.AI's navmesh: walkable rectangles on the ground (y = 0) that the scene adds
// with AddArea; paths go through the overlaps of the rectangles, found breadth-first.
using System;
using System.Collections.Generic;
using System.Linq;
using Area = (float MinX, float MinZ, float MaxX, float MaxZ);

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public enum NavMeshPathStatus
    {
        PathComplete,
        PathInvalid
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];

        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        internal static readonly List<Area> Areas = new List<Area>();

        public static void AddArea(float minX, float minZ, float maxX, float maxZ) => Areas.Add((minX, minZ, maxX, maxZ));

        /// <summary>
        /// areaMask is ignored and every point lies at y = 0. Each rectangle clamps the source, and
        /// only points within maxDistance, measured in 3D, are kept. For example, a source of (5,
        /// 2, 0) and a rectangle (0, 0)–(3, 3) give (3, 0, 0) at a distance of 2.83.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            Vector3[] nearest = Areas.Select(x => new Vector3(Math.Clamp(sourcePosition.x, x.MinX, x.MaxX), 0f,
                                                              Math.Clamp(sourcePosition.z, x.MinZ, x.MaxZ)))
                                     .Where(x => (x - sourcePosition).magnitude <= maxDistance)
                                     .OrderBy(x => (x - sourcePosition).sqrMagnitude)
                                     .ToArray();

            hit = new NavMeshHit { position = nearest.FirstOrDefault() };

            return nearest.Length > 0;
        }

        // True when the segment leaves the navmesh; hit is where it does.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            Vector3 direction = targetPosition - sourcePosition;
            float reached = 0f;
            bool extended = true;

            while (extended)
            {
                extended = false;

                foreach (Area area in Areas)
                {
                    float enter = 0f;
                    float exit = 1f;
                    Physics.Clip(sourcePosition.x, direction.x, area.MinX, area.MaxX, ref enter, ref exit);
                    Physics.Clip(sourcePosition.z, direction.z, area.MinZ, area.MaxZ, ref enter, ref exit);

                    if (enter <= reached + 1e-5f && exit > reached)
                    {
                        reached = exit;
                        extended = true;
                    }
                }
            }

            hit = new NavMeshHit { position = sourcePosition + direction * reached };

            return reached < 1f;
        }

        /// <summary>
        /// Unlike Unity, an unreachable goal gives false and PathInvalid, never a partial path, and
        /// areaMask is ignored. The corners are the midpoints of the overlaps between consecutive
        /// rectangles rather than a shortest route.
        /// </summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            int start = Areas.FindIndex(x => Contains(x, sourcePosition));
            int goal = Areas.FindIndex(x => Contains(x, targetPosition));
            int[] previous = Enumerable.Repeat(-1, Areas.Count).ToArray();
            Queue<int> queue = new Queue<int>();

            if (start >= 0)
            {
                previous[start] = start;
                queue.Enqueue(start);
            }

            while (queue.Count > 0)
            {
                int area = queue.Dequeue();

                for (int next = 0; next < Areas.Count; next++)
                {
                    if (previous[next] < 0 && Overlaps(Overlap(Areas[area], Areas[next])))
                    {
                        previous[next] = area;
                        queue.Enqueue(next);
                    }
                }
            }

            path.corners = new Vector3[0];
            path.status = NavMeshPathStatus.PathInvalid;

            if (goal < 0 || previous[goal] < 0)
                return false;

            List<Vector3> corners = new List<Vector3> { targetPosition };

            for (int area = goal; area != start; area = previous[area])
            {
                Area overlap = Overlap(Areas[previous[area]], Areas[area]);
                corners.Insert(0, new Vector3((overlap.MinX + overlap.MaxX) / 2f, 0f, (overlap.MinZ + overlap.MaxZ) / 2f));
            }

            corners.Insert(0, sourcePosition);
            path.corners = corners.ToArray();
            path.status = NavMeshPathStatus.PathComplete;

            return true;
        }

        private static bool Contains(Area area, Vector3 point) =>
            Overlaps(Overlap(area, (point.x, point.z, point.x, point.z)));

        private static bool Overlaps(Area area) =>
            area.MinX <= area.MaxX && area.MinZ <= area.MaxZ;

        private static Area Overlap(Area a, Area b) =>
            (Math.Max(a.MinX, b.MinX), Math.Max(a.MinZ, b.MinZ), Math.Min(a.MaxX, b.MaxX), Math.Min(a.MaxZ, b.MaxZ));
    }
}
