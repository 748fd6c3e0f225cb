// Stand-in for the Unity engine: renderers and materials. Nothing is drawn; a material keeps its
// colour (whose alpha the scripts fade) and a texture placeholder.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool isEnabled = true;
		Material materialValue;

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		/// <summary>Each renderer owns its material, as Renderer.material does in Unity.</summary>
		public Material material
		{
			get
			{
				if (materialValue == null)
					materialValue = new Material((Shader)null);
				return materialValue;
			}
			set { materialValue = value; }
		}

		internal override void CopyFrom(Component original, Dictionary<Object, Object> map)
		{
			Renderer source = (Renderer)original;
			isEnabled = source.isEnabled;
			if (source.materialValue != null)
				materialValue = new Material(source.materialValue);
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			shader = source.shader;
		}
	}

	/// <summary>Missing art: a blank placeholder that only carries its name and size.</summary>
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}
}
