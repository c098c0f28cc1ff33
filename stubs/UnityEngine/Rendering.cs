// Stand-in for UnityEngine's rendering types: materials, meshes and renderers hold what the scripts set
// and read back. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine
{
    public class Material : Object
    {
    }

    public class Shader : Object
    {
        public static int PropertyToID(string name) => Animator.StringToHash(name);
    }

    public class Mesh : Object
    {
        public int subMeshCount { get; set; } = 1;
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, Color> Colors = new Dictionary<int, Color>();

        public void SetColor(int nameID, Color value) => Colors[nameID] = value;

        public Color GetColor(int nameID) => Colors.TryGetValue(nameID, out Color value) ? value : default;
    }

    public class Renderer : Component
    {
        private Dictionary<int, Color> _colors = new Dictionary<int, Color>();

        public Material[] sharedMaterials { get; set; } = new Material[0];

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.Colors = new Dictionary<int, Color>(_colors);

        public void SetPropertyBlock(MaterialPropertyBlock properties) =>
            _colors = new Dictionary<int, Color>(properties?.Colors ?? new Dictionary<int, Color>());
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>
        /// Copies only the submesh count, unlike Unity, which writes the skinned mesh's current
        /// posed vertices into the given mesh.
        /// </summary>
        public void BakeMesh(Mesh mesh) => mesh.subMeshCount = sharedMesh.subMeshCount;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
