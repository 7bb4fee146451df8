// Plain stand-ins for the Unity engine's rendering, sound and effects: nothing is drawn or
// played; renderers measure the placeholder meshes, and sounds are written to the console.
using System;

namespace UnityEngine
{
    public class Mesh : Object
    {
        /// <summary>
        /// Gives the stored array itself, so edits reach the mesh; Unity returns a new copy on each
        /// read.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
        public int width;
        public int height;
        public int depth;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public RenderTexture(RenderTexture source) : this(source.width, source.height, source.depth)
        {
        }

        /// <summary>
        /// Starts false, so IsCreated is true from construction on, whereas Unity gives false until
        /// the texture is created.
        /// </summary>
        private bool _released;

        /// <summary>
        /// A stand-in texture holds nothing; this only tells whether it was released.
        /// </summary>
        public bool IsCreated() => !_released;

        public void Release() => _released = true;
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureScale = source.mainTextureScale;
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh _sharedMesh;

        public Mesh sharedMesh { get => _sharedMesh; set => _sharedMesh = value; }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material _material;
        private bool _ownsMaterial;

        public bool enabled { get => _enabled; set => _enabled = value; }

        /// <summary>
        /// The first read gives this renderer its own copy of its material.
        /// </summary>
        public Material material
        {
            get
            {
                if (!_ownsMaterial)
                {
                    // The copy keeps the source's name, where Unity appends " (Instance)" to it.
                    _material = _material == null ? new Material() : new Material(_material);
                    _ownsMaterial = true;
                }
                return _material;
            }
            set
            {
                _material = value;
                _ownsMaterial = false;
            }
        }

        /// <summary>
        /// The world box of the MeshFilter's mesh, moved, rotated and scaled by the transform.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = mesh.bounds;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int corner = 0; corner < 8; corner++)
                {
                    Vector3 point = transform.TransformPoint(local.center + Vector3.Scale(local.extents, new Vector3(
                        (corner & 1) == 0 ? -1 : 1, (corner & 2) == 0 ? -1 : 1, (corner & 4) == 0 ? -1 : 1)));
                    min = Vector3.Min(min, point);
                    max = Vector3.Max(max, point);
                }
                return new Bounds((min + max) / 2f, max - min);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// The first enabled camera of the scene.
        /// </summary>
        public static Camera main
        {
            // Ignores tags: Unity gives the first enabled camera tagged MainCamera, while this
            // gives the first enabled camera found.
            get
            {
                foreach (GameObject gameObject in GameObject.All)
                {
                    Camera camera = gameObject.GetComponent<Camera>();
                    if (camera != null && camera.isActiveAndEnabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public static class RenderSettings
    {
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets()
        {
        }
    }

    public class ParticleSystem : Component
    {
        private bool _isPlaying;

        /// <summary>
        /// Fixed at 1 while playing and 0 otherwise, unlike Unity's count of live particles.
        /// </summary>
        public int particleCount => _isPlaying ? 1 : 0;
        public TriggerModule trigger => new TriggerModule();

        public void Play() => _isPlaying = true;
        public void Stop() => _isPlaying = false;

        public struct TriggerModule
        {
            /// <summary>
            /// Does nothing, where Unity registers the collider with the trigger module.
            /// </summary>
            public void SetCollider(int index, Component collider)
            {
            }
        }
    }

    public class Cloth : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) => Debug.Log($"{name} plays '{stateName}'");
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) => Debug.Log($"Sound '{clip?.name}' at {position}, volume {volume:F2}");
    }
}
