// Stand-in for Unity's VertexHelper and UIVertex: the vertices of a UI graphic's mesh, which mesh
// effects such as Shadow read and rewrite. The stand-in renders nothing, so a VertexHelper is a
// plain triangle stream (three vertices a triangle) that nothing draws.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
        public Vector2 uv1;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> m_Stream = new List<UIVertex>();

        /// <summary>Fills stream, emptied first, with the mesh's triangle stream.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(m_Stream);
        }

        public void Clear() => m_Stream.Clear();

        /// <summary>Adds the triangles of the stream, three vertices each.</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts) => m_Stream.AddRange(verts);
    }
}
