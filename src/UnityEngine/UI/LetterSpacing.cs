/*
 * A UI mesh effect that widens or narrows the gaps between the characters of a Text component on
 * the same object. ModifyMesh reads the mesh into a flat vertex list, ModifyVertices shifts each
 * character's six vertices right by a multiple of the spacing, and the list is written back as
 * triangles. Centered and right-aligned lines are pulled back by half or all of their added width
 * so they keep their anchor. Setting spacing marks the graphic's vertices dirty so the mesh is
 * rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	/// <summary>
	/// Adding to a text component this component will space out the letters as specified by
	/// the spacing variable.
	/// </summary>

	[AddComponentMenu("UI/Effects/Letter Spacing", 14)]
	public class LetterSpacing : BaseMeshEffect
	{
		[SerializeField]
		private float m_spacing;

		protected LetterSpacing()
		{}

			/// <summary>
			/// Equal values return early so no needless mesh rebuild is requested.
			/// </summary>
			public float spacing { get { return m_spacing; } set { if (m_spacing == value) return; m_spacing = value; if (graphic != null) graphic.SetVerticesDirty(); } }

        public override void ModifyMesh(Mesh mesh)
        {
            // Convert to list.
            if (!IsActive()) return;
            var verts = new List<UIVertex>();
            // The stream holds two triangles, six vertices, per character quad, which the indexing
            // in ModifyVertices depends on.
            using (var vh = new VertexHelper(mesh))
                vh.GetUIVertexStream(verts);

            ModifyVertices(verts);
            // Fill back into mesh.
            using (VertexHelper vh2 = new VertexHelper())
            {
                vh2.AddUIVertexTriangleStream(verts);
                vh2.FillMesh(mesh);
            }
        }

	    public void ModifyVertices(List<UIVertex> verts)
	    {
			if (!IsActive())
				return;

			var text = GetComponent<Text>();
			if (text == null)
			{
				Debug.LogWarning("LetterSpacing: Missing Text component");
				return;
			}
			var lines = text.text.Split(new char[] { '\n' });

	        // Spacing is in hundredths of the font size: spacing 10 at font size 50 gives 5 units
	        // per gap.
	        var adjustedSpacing = this.spacing * text.fontSize / 100;
	        var alignOffset = 0f;
	        var lastLetter = 0;
		    switch (text.alignment)
		    {
				case TextAnchor.LowerLeft:
			    case TextAnchor.MiddleLeft:
				case TextAnchor.UpperLeft:
					alignOffset = 0f;
					break;
				case TextAnchor.LowerCenter:
				case TextAnchor.MiddleCenter:
				case TextAnchor.UpperCenter:
					alignOffset = .5f;
					break;
			    case TextAnchor.LowerRight:
				case TextAnchor.MiddleRight:
			    case TextAnchor.UpperRight:
					alignOffset = 1f;
					break;

		    }

			for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
			{
				// Example: a centered five-letter line with 5-unit gaps gets lineoffset 4 * 5 *
				// 0.5 = 10, so its letters move by -10, -5, 0, 5 and 10 and the line's centre
				// stays put.
				var lineoffset = (lines[lineIndex].Length - 1) * adjustedSpacing * alignOffset;
				for (int i = 0; i < lines[lineIndex].Length; i++)
				{
					// every letter of a text has 6 vertices.
					var idx = lastLetter*6 + 0;
					var idx1 = lastLetter*6 + 1;
					var idx2 = lastLetter*6 + 2;
					var idx3 = lastLetter*6 + 3;
					var idx4 = lastLetter*6 + 4;
					var idx5 = lastLetter*6 + 5;
					// Stops at the first character without a full group of six vertices, leaving
					// any later characters unshifted.
					if (idx5 >= verts.Count)
						return;

					UIVertex uiVertex = verts[idx];
					UIVertex uiVertex1 = verts[idx1];
					UIVertex uiVertex2 = verts[idx2];
					UIVertex uiVertex3 = verts[idx3];
					UIVertex uiVertex4 = verts[idx4];
					UIVertex uiVertex5 = verts[idx5];

					var offsetVec = Vector3.right * (adjustedSpacing * i - lineoffset);
					uiVertex.position += offsetVec;
					uiVertex1.position += offsetVec;
					uiVertex2.position += offsetVec;
					uiVertex3.position += offsetVec;
					uiVertex4.position += offsetVec;
					uiVertex5.position += offsetVec;

					verts[idx] = uiVertex;
					verts[idx1] = uiVertex1;
					verts[idx2] = uiVertex2;
					verts[idx3] = uiVertex3;
					verts[idx4] = uiVertex4;
					verts[idx5] = uiVertex5;

					lastLetter++;
				}
				// Skips one six-vertex group per line, the slot of the '\n' that Split removed
				// from the line strings.
				lastLetter++;
			}
	    }

		public override void ModifyMesh(VertexHelper vh)
		{}
	}
}
