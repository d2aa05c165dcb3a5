// Stand-in for Unity's rendering assets. The stand-in renders nothing: a Shader is a name, and a
// Material keeps the values it is given for a renderer.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>The one shader of that name.</summary>
        public static Shader Find(string name)
        {
            // Any name yields a shader here, created on first use and reused afterwards. Unity's
            // Shader.Find returns null for a name it cannot find.
            if (!shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        [SerializeField]
        string m_ShaderName;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader
        {
            get { return Shader.Find(m_ShaderName); }
            set { m_ShaderName = value.name; }
        }

        public void SetFloat(string name, float value) => values[name] = value;

        public void SetVector(string name, Vector4 value) => values[name] = value;

        public float GetFloat(string name) => values.TryGetValue(name, out object v) ? (float)v : 0f;

        public Vector4 GetVector(string name) => values.TryGetValue(name, out object v) ? (Vector4)v : default(Vector4);
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
    }
}
