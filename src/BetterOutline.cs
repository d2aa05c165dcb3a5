/*
 * Draws an outline around UI Text by adding eight tinted copies of the glyph vertices, shifted in
 * the four diagonal and four axis directions, beneath the original glyphs. Each copy comes from
 * Shadow.ApplyShadowZeroAlloc applied to the newest untouched range, and the finished vertex list
 * replaces the mesh.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/ToJ Effects/Better Outline", 0)]
[RequireComponent(typeof(Text))]
public class BetterOutline : Shadow {
	protected BetterOutline ()
	{
	}

	public override void ModifyMesh (VertexHelper vh)
	{
		if (!this.IsActive ())
		{
			return;
		}

		var verts = new System.Collections.Generic.List<UIVertex>();
		vh.GetUIVertexStream(verts);
		var end = verts.Count;
		var start = 0;
		// ApplyShadowZeroAlloc appends an untouched copy of the range at the end and turns the
		// range itself into the shifted, tinted copy. With n glyph vertices, the first call
		// outlines [0,n) and appends originals at [n,2n), the next outlines [n,2n), and so on, so
		// after eight calls there are 9n vertices with the originals last and drawn on top.
		var prevStart = 0;
		for (int x = -1;  x <= 1;  x++) {
			for (int y = -1;  y <= 1;  y++) {
				// Only the four diagonals are drawn here, scaled by 0.707 (about 1/√2) so their
				// reach matches the axis offsets added below.
				if (x != 0 && y != 0) {
					start = prevStart;
					prevStart = verts.Count;
					base.ApplyShadowZeroAlloc (verts, this.effectColor, start, verts.Count, x * this.effectDistance.x * 0.707f, y * this.effectDistance.y * 0.707f);
				}
			}
		}

		start = prevStart;
		prevStart = verts.Count;
		base.ApplyShadowZeroAlloc(verts, this.effectColor, start, verts.Count, -this.effectDistance.x, 0f);
		start = prevStart;
		prevStart = verts.Count;
		base.ApplyShadowZeroAlloc(verts, this.effectColor, start, verts.Count, this.effectDistance.x, 0f);
		start = prevStart;
		prevStart = verts.Count;
		base.ApplyShadowZeroAlloc (verts, this.effectColor, start, verts.Count, 0f, -this.effectDistance.y);
		start = prevStart;
		prevStart = verts.Count;
		base.ApplyShadowZeroAlloc (verts, this.effectColor, start, verts.Count, 0f, this.effectDistance.y);

		// Text uses UIVertex.uv1 to pass any required dilate factor. For any newly addd outline
		// vertices set the UIVertex.uv1.x = 0
		if (GetComponent<Text>().material.shader == Shader.Find("Text Effects/Fancy Text"))
		{
			// verts.Count - end is the 8n outline vertices at the front of the list. Example: one
			// 6-vertex glyph gives 54 vertices, of which the first 48 get uv1 set to zero.
			for (int i = 0; i < verts.Count - end; i++)
			{
				var v = verts[i];
				v.uv1 = new Vector2(0, 0);
				verts[i] = v;
			}
		}

		// The mesh is rebuilt from the full triangle stream, outlines first.
		vh.Clear();
		vh.AddUIVertexTriangleStream(verts);
	}
}
