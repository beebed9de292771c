// Stand-in for Unity's Camera: renders nothing; world/viewport/screen conversions are plain projection math.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f, fieldOfView = 60f;
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		float fixedAspect;

		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect { get => fixedAspect > 0f ? fixedAspect : (float)pixelWidth / pixelHeight; set => fixedAspect = value; }

		// Enabled cameras on active objects.
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (Camera c in FindObjectsOfType(typeof(Camera))) if (c.enabled) list.Add(c);
				return list.ToArray();
			}
		}

		// The first enabled camera tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera[] all = allCameras;
				foreach (Camera c in all) if (c.gameObject.tag == "MainCamera") return c;
				return all.Length > 0 ? all[0] : null;
			}
		}

		// Half width and height of the view at the given distance in front of the camera.
		Vector2 HalfView(float depth)
		{
			float h = orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfView(p.z);
			return new Vector3(p.x / half.x * 0.5f + 0.5f, p.y / half.y * 0.5f + 0.5f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfView(position.z);
			Vector3 p = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * p;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) =>
			ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, 0.3f)); // the near clip plane
			return new Ray(near, orthographic ? transform.rotation * Vector3.forward : near - transform.position);
		}
	}
}
