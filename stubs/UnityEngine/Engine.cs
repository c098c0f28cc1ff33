// Stand-in for the Unity engine's frame loop, Time, Debug and the attributes the scripts use.
// EngineLoop is the stand-in's own: the host calls Frame once a frame in place of the engine.
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();

        internal static readonly List<Component> PendingStarts = new List<Component>();

        public static void Frame(float deltaTime = 1f / 60f)
        {
            // No host's context: finished tasks resume their awaiters at once, on this thread, within the frame.
            SynchronizationContext hostContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            Time.unscaledDeltaTime = deltaTime;

            Component[] starting = PendingStarts.ToArray();
            PendingStarts.Clear();

            foreach (Component component in starting)
                component.Send("Start");

            UniTask.RunYielded();
            SynchronizationContext.SetSynchronizationContext(hostContext);
        }

        public static void Clear()
        {
            Objects.Clear();
            PendingStarts.Clear();
            NavMesh.Areas.Clear();
            UniTask.Yielded.Clear();
        }
    }

    public static class Time
    {
        public static float unscaledDeltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class ColorUsageAttribute : Attribute
    {
        public ColorUsageAttribute(bool showAlpha, bool hdr)
        {
        }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }

        public string menuName { get; set; }
    }
}
