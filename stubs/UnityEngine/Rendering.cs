// Stand-in for Unity's rendering types: Renderer, MeshRenderer, Material, Shader, textures, Sprite, Graphics, Camera, Animator (plain, nothing drawn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// A new shader is returned for any name. Unity's Shader.Find returns null when no shader
        /// has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal Dictionary<string, float> floats = new Dictionary<string, float>();
        internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default(Color);
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; }
    }

    public static class Graphics
    {
        /// <summary>
        /// Both Blit overloads do nothing. Unity copies the source into dest, through the
        /// material's shader in the second one.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        [NonSerialized] bool instanced;

        // Per-renderer copy of the shared material, made on first access.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
                    instanced = true;
                }
                return sharedMaterial;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public enum DepthTextureMode
    {
        Depth = 1
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float orthographicSize = 5;
        public DepthTextureMode depthTextureMode;

        /// <summary>
        /// The first enabled camera is returned whatever its tag. Unity's Camera.main only looks at
        /// cameras tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.ActiveComponents<Camera>().FirstOrDefault(c => c.enabled);
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName)
        {
        }
    }
}
