// Stand-in for Unity's Shadow mesh effect (UnityEngine.UI): it rewrites the mesh of its object's
// graphic, putting a copy in the effect colour behind the vertices. The stand-in renders nothing,
// so the mesh is what ModifyMesh is given.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Shadow : UIBehaviour
    {
        [SerializeField]
        Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField]
        Vector2 m_EffectDistance = new Vector2(1f, -1f);

        protected Shadow()
        {
        }

        public Color effectColor
        {
            get { return m_EffectColor; }
            set { m_EffectColor = value; }
        }

        public Vector2 effectDistance
        {
            get { return m_EffectDistance; }
            set { m_EffectDistance = value; }
        }

        /// <summary>One shadow at effectDistance, drawn under the graphic; nothing while inactive.</summary>
        public virtual void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            ApplyShadowZeroAlloc(verts, effectColor, 0, verts.Count, effectDistance.x, effectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }

        /// <summary>
        /// Moves the vertices [start, end) by (x, y) in place and gives them the colour, after
        /// appending an untouched copy of them to verts, so the copy is drawn over the shadow.
        /// </summary>
        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                UIVertex vertex = verts[i];
                verts.Add(vertex);
                vertex.position = new Vector3(vertex.position.x + x, vertex.position.y + y, vertex.position.z);
                vertex.color = color;
                verts[i] = vertex;
            }
        }
    }
}
