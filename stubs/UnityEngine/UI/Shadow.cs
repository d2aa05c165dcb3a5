// Stand-in for Unity's Shadow mesh effect (UnityEngine.UI): its colour and distance, and the helper
// that puts a copy of the vertices in the effect colour behind them, for the effects built on it.
// The stand-in renders nothing, so the mesh is what ModifyMesh is given.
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

        /// <summary>Unity draws one shadow here; the stand-in leaves it to the effects that override it.</summary>
        public virtual void ModifyMesh(VertexHelper vh)
        {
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
