// A plain stand-in for the Unity engine: vectors, cameras, renderers, materials, textures and box
// collider ray casts. No shader code runs and nothing is drawn; materials and textures keep their state.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public struct Rect
    {
        /// <summary>
        /// The values are dropped, unlike Unity, whose Rect keeps its position and size.
        /// </summary>
        public Rect(float x, float y, float width, float height) { }
    }

    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest hit on the active box colliders, whose boxes keep to the world axes.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.PositiveInfinity;
            // Box rotation and scale are ignored, unlike Unity, which applies both.
            foreach (var box in Engine.scene.Where(g => g.activeSelf).Select(g => g.GetComponent<BoxCollider>()).Where(b => b != null))
            {
                var low = box.transform.position + box.center - box.size * 0.5f;
                float[] origin = Axes(ray.origin), direction = Axes(ray.direction), min = Axes(low), max = Axes(low + box.size);
                float near = 0, far = nearest;
                for (int i = 0; i < 3; i++)
                {
                    if (direction[i] == 0)
                    {
                        far = origin[i] < min[i] || origin[i] > max[i] ? -1 : far;
                        continue;
                    }
                    float a = (min[i] - origin[i]) / direction[i], b = (max[i] - origin[i]) / direction[i];
                    near = Math.Max(near, Math.Min(a, b));
                    far = Math.Min(far, Math.Max(a, b));
                }
                if (near <= far)
                {
                    nearest = near;
                    hitInfo.point = ray.origin + ray.direction * near;
                }
            }
            return nearest < float.PositiveInfinity;
        }

        static float[] Axes(Vector3 v) => new[] { v.x, v.y, v.z };
    }

    public class Camera : Behaviour
    {
        int width = 1280, height = 720;
        public RenderTexture targetTexture;
        public float fieldOfView = 60;

        public int pixelWidth { get => targetTexture ? targetTexture.width : width; set => width = value; }
        public int pixelHeight { get => targetTexture ? targetTexture.height : height; set => height = value; }

        public static Camera main => Engine.scene.Where(g => g.activeSelf && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>
        /// Hands the camera's image to OnRenderImage on its object's components.
        /// </summary>
        public void Render()
        {
            var source = new RenderTexture(pixelWidth, pixelHeight, 24);
            foreach (var component in gameObject.components.ToList())
            {
                Engine.Send(component, "OnRenderImage", source, targetTexture);
            }
        }

        /// <summary>
        /// A perspective ray from the camera's position, looking along +z.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            // The direction keeps z = 1 and is not normalized, and the camera's rotation is
            // ignored. Unity normalizes ray directions and applies rotation.
            float scale = (float)Math.Tan(fieldOfView * Math.PI / 360) / (pixelHeight / 2f);
            return new Ray(transform.position, new Vector3((position.x - pixelWidth / 2f) * scale, (position.y - pixelHeight / 2f) * scale, 1));
        }
    }

    public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public MotionVectorGenerationMode motionVectorGenerationMode = MotionVectorGenerationMode.Object;
        public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        /// <summary>
        /// Any name, even an unknown one, gives a new shader, unlike Unity, which returns null for
        /// a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly List<string> keywords = new List<string>();
        public Shader shader;

        public Material(Shader shader) => this.shader = shader;

        public string[] shaderKeywords => keywords.ToArray();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.GetValueOrDefault(name);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);

        public void EnableKeyword(string keyword)
        {
            if (!IsKeywordEnabled(keyword))
            {
                keywords.Add(keyword);
            }
        }
    }

    public enum RenderTextureFormat { ARGB32, R8 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGB24, RGBA32 }

    public class Texture : Object
    {
        public int width, height;
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTextureFormat format;
        public TextureWrapMode wrapMode;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Nothing is drawn, so there are no pixels to copy.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Does nothing to dest, unlike Unity, which renders source through the material into it.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum LightProbeUsage { Off, BlendProbes }
}
