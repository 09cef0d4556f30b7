// Stand-in for the Unity engine's Renderer: keeps whether it is enabled and its materials (one
// blank material unless set); draws nothing. material is the first of sharedMaterials.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] materials;

		public bool enabled { get; set; } = true;

		public Material[] sharedMaterials
		{
			get
			{
				if (materials == null || materials.Length == 0)
					materials = new Material[] { new Material() };
				return materials;
			}
			set { materials = value; }
		}

		public Material material
		{
			get { return sharedMaterials[0]; }
			set { sharedMaterials[0] = value; }
		}
	}
}
