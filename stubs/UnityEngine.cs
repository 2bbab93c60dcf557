// Stand-in for the Unity engine (UnityEngine.dll), which is not rebuilt here. It holds only the
// members that src/ calls, with plain behaviour, and what a caller needs to put assets in and read
// results back: the asset table behind Resources.Load, Time.deltaTime set by the caller who plays
// the engine's frame, shaders that declare their property names, and the textures a material holds.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Copies the original under the engine's "(Clone)" name.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            Object copy = original.Copy();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        internal virtual Object Copy()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform(this);
        }

        public Transform transform { get; private set; }

        public Renderer renderer { get; set; }

        /// <summary>
        /// The copy has its own transform, at the root, and its own renderer and materials.
        /// </summary>
        internal override Object Copy()
        {
            GameObject copy = new GameObject(name);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            if (renderer != null)
            {
                copy.renderer = new Renderer { materials = System.Array.ConvertAll(renderer.materials, material => (Material)material.Copy()) };
            }

            return copy;
        }
    }

    public class Transform
    {
        private Transform parentTransform;
        private List<Transform> children = new List<Transform>();

        public Transform(GameObject gameObject)
        {
            this.gameObject = gameObject;
            localRotation = Quaternion.identity;
            localScale = Vector3.one;
        }

        public GameObject gameObject { get; private set; }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }

                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; }

        public Vector3 localScale { get; set; }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1f, 1f, 1f); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator *(float d, Vector3 a)
        {
            return a * d;
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static Quaternion identity
        {
            get { return new Quaternion { w = 1f }; }
        }
    }

    public class Renderer
    {
        public Material[] materials { get; set; }
    }

    public class Shader : Object
    {
        private string[] properties;

        /// <summary>
        /// A shader that declares the given property names.
        /// </summary>
        public Shader(params string[] properties)
        {
            this.properties = properties;
        }

        internal bool Declares(string property)
        {
            return System.Array.IndexOf(properties, property) != -1;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; private set; }

        public bool HasProperty(string propertyName)
        {
            return shader != null && shader.Declares(propertyName);
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            textures[propertyName] = texture;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture texture;
            textures.TryGetValue(propertyName, out texture);
            return texture;
        }

        internal override Object Copy()
        {
            Material copy = (Material)MemberwiseClone();
            copy.textures = new Dictionary<string, Texture>(textures);
            return copy;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public static class Mathf
    {
        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static float Pow(float f, float p)
        {
            return (float)System.Math.Pow(f, p);
        }
    }

    public static class Time
    {
        /// <summary>
        /// The length of the last frame in seconds, set by the caller who plays the engine's frame.
        /// </summary>
        public static float deltaTime { get; set; }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        /// <summary>
        /// A whole number from min to max, max excluded.
        /// </summary>
        public static int Range(int min, int max)
        {
            return min < max ? random.Next(min, max) : min;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The game's Resources folder: the assets put here by the caller, by path.
        /// </summary>
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            Assets.TryGetValue(path, out asset);
            return asset;
        }
    }
}
