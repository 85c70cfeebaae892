// A stand-in for the Unity engine's UI module and analytics service: the members that the game's
// scripts call. A Text keeps a mesh of one quad a character at a fixed advance, rebuilt when its
// text changes or SetVerticesDirty is called and handed to each BaseMeshEffect on its object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public virtual void SetVerticesDirty() {}
	}

	public class Image : Graphic
	{
		private Sprite shown;
		public Sprite sprite
		{
			get { return shown; }
			set { if (shown != value) Engine.Log(gameObject.name + " sprite " + value?.name); shown = value; }
		}
	}

	public class Text : Graphic
	{
		private const float Advance = 10, LineHeight = 20;
		private string shown = string.Empty;
		public readonly Mesh mesh = new Mesh();
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }

		public string text
		{
			get { return shown; }
			set
			{
				if (shown == value) return;
				shown = value;
				Engine.Log(gameObject.name + " text " + value);
				SetVerticesDirty();
			}
		}

		public override void SetVerticesDirty()
		{
			mesh.vertices.Clear();
			mesh.triangles.Clear();
			// The share of a line's width that its alignment moves it left: 0, 0.5 or 1.
			float share = (int)alignment % 3 * 0.5f;
			var lines = shown.Split('\n');
			for (int line = 0; line < lines.Length; line++)
			{
				float start = -lines[line].Length * Advance * share;
				// Each '\n' gets a quad too, at the end of its line.
				int quads = lines[line].Length + (line < lines.Length - 1 ? 1 : 0);
				for (int c = 0; c < quads; c++) AddQuad(start + c * Advance, -line * LineHeight);
			}
			foreach (var effect in gameObject.Components().OfType<BaseMeshEffect>().ToList()) effect.ModifyMesh(mesh);
		}

		private void AddQuad(float x, float y)
		{
			int first = mesh.vertices.Count;
			mesh.vertices.Add(new Vector3(x, y));
			mesh.vertices.Add(new Vector3(x + Advance, y));
			mesh.vertices.Add(new Vector3(x + Advance, y - LineHeight));
			mesh.vertices.Add(new Vector3(x, y - LineHeight));
			mesh.triangles.AddRange(new[] { first, first + 1, first + 2, first + 2, first + 3, first });
		}
	}

	public class Dropdown : MonoBehaviour
	{
		public class OptionData
		{
			public string text { get; set; }
		}

		private int chosen;
		public List<OptionData> options = new List<OptionData>();
		public Text captionText;
		/// <summary>What the scene wires to a change of the value.</summary>
		public Action onValueChanged;

		public int value
		{
			get { return chosen; }
			set
			{
				if (chosen == value) return;
				chosen = value;
				if (captionText != null && value < options.Count) captionText.text = options[value].text;
				onValueChanged?.Invoke();
			}
		}
	}

	public abstract class BaseMeshEffect : MonoBehaviour
	{
		public Graphic graphic { get { return GetComponent<Graphic>(); } }
		public bool IsActive() { return gameObject.activeSelf; }

		public virtual void ModifyMesh(Mesh mesh)
		{
			using (var vh = new VertexHelper(mesh))
			{
				ModifyMesh(vh);
				vh.FillMesh(mesh);
			}
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class VertexHelper : IDisposable
	{
		private readonly List<UIVertex> vertices = new List<UIVertex>();
		private readonly List<int> indices = new List<int>();

		public VertexHelper() {}

		public VertexHelper(Mesh mesh)
		{
			vertices.AddRange(mesh.vertices.Select(p => new UIVertex { position = p }));
			indices.AddRange(mesh.triangles);
		}

		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			stream.AddRange(indices.Select(i => vertices[i]));
		}

		public void AddUIVertexTriangleStream(List<UIVertex> stream)
		{
			foreach (var vertex in stream)
			{
				indices.Add(vertices.Count);
				vertices.Add(vertex);
			}
		}

		public void FillMesh(Mesh mesh)
		{
			mesh.vertices.Clear();
			mesh.vertices.AddRange(vertices.Select(v => v.position));
			mesh.triangles.Clear();
			mesh.triangles.AddRange(indices);
		}

		public void Dispose() {}
	}
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Engine.Log("analytics " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
		}
	}
}
