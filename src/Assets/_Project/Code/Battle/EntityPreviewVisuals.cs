/*
 * Gives an entity a preview look. It can optionally leave a static translucent copy of the current
 * skinned pose at the spot, and it restyles the live model with a tint or swapped materials. Awake
 * records each renderer's shared materials and builds an inactive ghost hierarchy with one
 * MeshFilter, MeshRenderer and reusable Mesh per skinned renderer. ShowPreviewState bakes the
 * current pose into those meshes, activates the ghost and restyles the model. HidePreviewState
 * hides the ghost and restores the recorded look. OnDestroy frees the meshes and the ghost root.
 */
#region

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

#endregion

namespace Code.OfficeGame.BattleMode.Actions
{
    public class EntityPreviewVisuals : MonoBehaviour
    {
        [Header("Материалы для MKToon")]
        [Tooltip("Полупрозрачный материал для статичного слепка в точке снапшота")]
        [SerializeField]
        private Material snapshotGhostMaterial;

        [Tooltip("Опционально: материал для самой движущейся модели во время превью (если null — меняется только Rim/Tint)")]
        [SerializeField]
        private Material activePreviewMaterial;

        /// <summary>
        /// Shader property IDs are resolved once and shared by all instances.
        /// </summary>
        private static readonly int AlbedoColorId = Shader.PropertyToID("_AlbedoColor");

        private static readonly int RimColorId = Shader.PropertyToID("_RimColor");

        /// <summary>
        /// Filled once in Awake; restoring writes these arrays back, so with activePreviewMaterial
        /// set, any material assigned after Awake is replaced on restore.
        /// </summary>
        private readonly Dictionary<Renderer, Material[]> _originalMaterials = new Dictionary<Renderer, Material[]>();

        /// <summary>
        /// These three lists run parallel to _skinnedRenderers: index i in each belongs to the same
        /// source renderer.
        /// </summary>
        private readonly List<Mesh> _bakedMeshes = new List<Mesh>();

        private readonly List<MeshFilter> _ghostMeshFilters = new List<MeshFilter>();

        private readonly List<MeshRenderer> _ghostMeshRenderers = new List<MeshRenderer>();

        private SkinnedMeshRenderer[] _skinnedRenderers;

        private MeshRenderer[] _meshRenderers;

        private GameObject _snapshotGhostRoot;

        [Header("Настройки подсветки MKToon (если activePreviewMaterial не задан)")]
        [SerializeField]
        private Color previewAlbedoTint = new Color(0.6f, 0.85f, 1f, 1f);

        [SerializeField]
        [ColorUsage(true, true)]
        private Color previewRimColor = new Color(0f, 1.5f, 2f, 1f);

        private MaterialPropertyBlock _propBlock;

        private void Awake()
        {
            _propBlock = new MaterialPropertyBlock();

            _skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            // By default GetComponentsInChildren skips inactive objects, so renderers inactive at
            // Awake are never tracked or restyled.
            _meshRenderers = GetComponentsInChildren<MeshRenderer>();

            foreach (SkinnedMeshRenderer renderer in _skinnedRenderers)
                _originalMaterials[renderer] = renderer.sharedMaterials;

            foreach (MeshRenderer renderer in _meshRenderers)
                _originalMaterials[renderer] = renderer.sharedMaterials;

            InitializeGhostPool();
        }

        private void InitializeGhostPool()
        {
            // Created at the scene root rather than under this object, so the ghost stays where it
            // was baked when the entity moves. It starts inactive until the first preview.
            _snapshotGhostRoot = new GameObject(gameObject.name + "_SnapshotGhost");
            _snapshotGhostRoot.SetActive(false);

            for (int i = 0; i < _skinnedRenderers.Length; i++)
            {
                GameObject ghostChild = new GameObject($"GhostPart_{i}");
                ghostChild.transform.SetParent(_snapshotGhostRoot.transform, false);

                MeshFilter filter = ghostChild.AddComponent<MeshFilter>();
                MeshRenderer rend = ghostChild.AddComponent<MeshRenderer>();
                // The ghost casts no shadow.
                rend.shadowCastingMode = ShadowCastingMode.Off;

                Mesh bakedMesh = new Mesh
                                 {
                                     name = $"BakedGhostMesh_{i}"
                                 };
                filter.sharedMesh = bakedMesh;

                _bakedMeshes.Add(bakedMesh);
                _ghostMeshFilters.Add(filter);
                _ghostMeshRenderers.Add(rend);
            }
        }

        public void ShowPreviewState(bool spawnStaticSnapshotGhost = true)
        {
            // ВКЛЮЧАЕМ ГОСТЯ ТОЛЬКО ЕСЛИ ЭТО ЯВНО РАЗРЕШЕНО
            if (spawnStaticSnapshotGhost && snapshotGhostMaterial != null)
            {
                // The root is placed at the entity first, then each part is set to the world pose
                // of its own source renderer.
                _snapshotGhostRoot.transform.SetPositionAndRotation(transform.position, transform.rotation);

                for (int i = 0; i < _skinnedRenderers.Length; i++)
                {
                    SkinnedMeshRenderer source = _skinnedRenderers[i];

                    // BakeMesh overwrites the pooled mesh, so no new mesh is allocated per
                    // preview.
                    source.BakeMesh(_bakedMeshes[i]);

                    Transform ghostTrans = _ghostMeshFilters[i].transform;
                    ghostTrans.SetPositionAndRotation(source.transform.position, source.transform.rotation);

                    int submeshCount = _bakedMeshes[i].subMeshCount;

                    // One material slot per submesh, with at least one slot even for a mesh that
                    // reports none.
                    Material[] ghostMats = new Material[Mathf.Max(1, submeshCount)];

                    for (int s = 0; s < ghostMats.Length; s++)
                        ghostMats[s] = snapshotGhostMaterial;

                    _ghostMeshRenderers[i].sharedMaterials = ghostMats;
                }

                _snapshotGhostRoot.SetActive(true);
            }

            // ПЕРСОНАЖ ВСЕГДА МЕНЯЕТ ВНЕШНИЙ ВИД ЧЕРЕЗ MKToon
            ApplyPreviewLookToMainModel();
        }

        public void HidePreviewState()
        {
            if (_snapshotGhostRoot != null)
                _snapshotGhostRoot.SetActive(false);

            RestoreMainModelLook();
        }

        private void ApplyPreviewLookToMainModel()
        {
            // Destroyed renderers compare equal to null in Unity and are skipped.
            foreach ((Renderer renderer, Material[] mats) in _originalMaterials)
            {
                if (renderer == null)
                    continue;

                if (activePreviewMaterial != null)
                {
                    Material[] targetMats = new Material[mats.Length];

                    for (int i = 0; i < targetMats.Length; i++)
                        targetMats[i] = activePreviewMaterial;

                    renderer.sharedMaterials = targetMats;
                }
                else
                {
                    // Reading the block first keeps any other properties already set on this
                    // renderer.
                    renderer.GetPropertyBlock(_propBlock);
                    _propBlock.SetColor(AlbedoColorId, previewAlbedoTint);
                    _propBlock.SetColor(RimColorId, previewRimColor);
                    renderer.SetPropertyBlock(_propBlock);
                }
            }
        }

        private void RestoreMainModelLook()
        {
            foreach ((Renderer renderer, Material[] originalMats) in _originalMaterials)
            {
                if (renderer == null)
                    continue;

                // Uses the same activePreviewMaterial test as ApplyPreviewLookToMainModel, so the
                // matching kind of change is undone.
                if (activePreviewMaterial != null)
                {
                    renderer.sharedMaterials = originalMats;
                }
                else
                {
                    // Passing null clears the whole property block, not just the two preview
                    // colours.
                    renderer.SetPropertyBlock(null);
                }
            }
        }

        private void OnDestroy()
        {
            // Meshes created with new Mesh are not freed with the GameObject, so each is destroyed
            // here.
            foreach (Mesh mesh in _bakedMeshes)
            {
                if (mesh != null)
                    Destroy(mesh);
            }

            if (_snapshotGhostRoot != null)
                Destroy(_snapshotGhostRoot);
        }
    }
}
