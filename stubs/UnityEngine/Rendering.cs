// Stand-in for Unity's rendering side: Camera (orthographic only: a plain screen<->world mapping from
// the camera's transform.position; Render draws nothing and leaves the target as it is), Mesh (keeps
// its vertex data for the game and tests to read), MeshFilter, MeshRenderer, Material, Shader.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> _all = new List<Camera>();

        public bool orthographic = true;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;
        [NonSerialized] private float _aspect;
        [NonSerialized] private Shader _replacementShader;
        [NonSerialized] private string _replacementTag;

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            _all.Add(this);
        }

        /// <summary>The first enabled, active camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                _all.RemoveAll(c => c._destroyed);
                foreach (Camera c in _all)
                    if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        /// <summary>Width over height: the target's (screen's) unless set.</summary>
        public float aspect
        {
            get { return _aspect > 0f ? _aspect : (float)pixelWidth / pixelHeight; }
            set { _aspect = value; }
        }

        /// <summary>Screen pixels to world: the view spans 2*orthographicSize high and that times aspect wide,
        /// centred on the camera; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize, w = orthographicSize * aspect;
            return new Vector3(c.x + (p.x / pixelWidth * 2f - 1f) * w, c.y + (p.y / pixelHeight * 2f - 1f) * h, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize, w = orthographicSize * aspect;
            return new Vector3(((p.x - c.x) / w + 1f) * 0.5f * pixelWidth, ((p.y - c.y) / h + 1f) * 0.5f * pixelHeight, p.z - c.z);
        }

        /// <summary>Nothing is drawn: the target keeps its pixels.</summary>
        public void Render() { }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            _replacementShader = shader;
            _replacementTag = replacementTag;
        }
    }

    /// <summary>Vertex data as the game sets it; arrays are copied in and out, as Unity does.</summary>
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];
        private Color32[] _colors32 = new Color32[0];
        private Vector2[] _uv = new Vector2[0];
        private readonly Dictionary<int, List<Vector4>> _uvChannels = new Dictionary<int, List<Vector4>>();

        public Mesh() { }

        private static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        /// <summary>Unity refuses per-vertex arrays whose length is not the vertex count.</summary>
        private T[] PerVertex<T>(T[] a, string what)
        {
            if (a != null && a.Length != 0 && a.Length != _vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return null;
            }
            return Copy(a);
        }

        public Vector3[] vertices { get { return Copy(_vertices); } set { _vertices = Copy(value); } }
        public int[] triangles { get { return Copy(_triangles); } set { _triangles = Copy(value); } }
        public Color32[] colors32 { get { return Copy(_colors32); } set { _colors32 = PerVertex(value, "colors32") ?? _colors32; } }
        public Vector2[] uv { get { return Copy(_uv); } set { _uv = PerVertex(value, "uv") ?? _uv; } }

        public void SetUVs(int channel, List<Vector4> uvs)
        {
            if (uvs != null && uvs.Count != 0 && uvs.Count != _vertices.Length)
            {
                Debug.LogError("Mesh.uv" + (channel + 1) + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return;
            }
            _uvChannels[channel] = uvs == null ? new List<Vector4>() : new List<Vector4>(uvs);
        }
    }

    public class MeshFilter : Component
    {
        private Mesh _mesh;
        public Mesh mesh { get { return _mesh; } set { _mesh = value; } }
    }

    public class MeshRenderer : Component { }

    public class Material : Object
    {
        private Shader _shader;
        private readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();

        private Material() { }
        public Material(Shader shader) { _shader = shader; }

        public Shader shader { get { return _shader; } }

        public void SetVector(string name, Vector4 value) { _vectors[name] = value; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _byName = new Dictionary<string, Shader>();

        private Shader() { }

        /// <summary>A named shader object (the same one for the same name).</summary>
        public static Shader Find(string name)
        {
            if (!_byName.TryGetValue(name, out Shader s)) _byName[name] = s = new Shader { name = name };
            return s;
        }
    }
}
