// Stand-in for the Unity engine's Camera: keeps its settings; renders nothing. Screen and world
// points map by a fixed linear rule: one world unit per pixel, the screen's centre at the camera's
// position, depth kept as the offset along z.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private Rect? rect;

		// The enabled camera on the active object tagged "MainCamera", or null.
		public static Camera main
		{
			get
			{
				GameObject[] tagged = GameObject.FindGameObjectsWithTag("MainCamera");
				if (tagged == null)
					return null;
				foreach (GameObject go in tagged)
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled)
						return cam;
				}
				return null;
			}
		}

		public float fieldOfView { get; set; } = 60f;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

		// The whole screen unless set.
		public Rect pixelRect
		{
			get { return rect ?? new Rect(0f, 0f, Screen.width, Screen.height); }
			set { rect = value; }
		}

		public int pixelHeight
		{
			get { return (int)pixelRect.height; }
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = pixelRect;
			Vector3 c = transform.position;
			return new Vector3(c.x + position.x - (r.x + r.width * 0.5f), c.y + position.y - (r.y + r.height * 0.5f), c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			Vector3 c = transform.position;
			return new Vector3(position.x - c.x + r.x + r.width * 0.5f, position.y - c.y + r.y + r.height * 0.5f, position.z - c.z);
		}
	}
}
