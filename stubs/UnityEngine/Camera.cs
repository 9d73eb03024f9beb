// Stand-in for UnityEngine.Camera (Unity engine): view and projection computed for real from the transform and the lens settings; Render draws nothing.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public delegate void CameraCallback(Camera cam);

		public static CameraCallback onPreCull;
		public static CameraCallback onPreRender;

		public float fieldOfView = 60f;
		internal float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		internal Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;
		bool customProjection;
		Matrix4x4 m_projection;

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in AllEnabled())
				{
					if (c.CompareTag("MainCamera"))
						return c;
				}
				return null;
			}
		}

		/// <summary>The enabled cameras of active objects.</summary>
		internal static List<Camera> AllEnabled()
		{
			List<Camera> list = new List<Camera>();
			foreach (Object o in Engine.FindObjects(typeof(Camera), false))
			{
				Camera c = (Camera)o;
				if (c.enabled)
					list.Add(c);
			}
			return list;
		}

		/// <summary>The viewport in pixels of the target texture, or of the screen.</summary>
		Rect PixelRect()
		{
			float w = targetTexture != null ? targetTexture.width : Screen.width;
			float h = targetTexture != null ? targetTexture.height : Screen.height;
			Rect r = rect;
			float xMin = Mathf.Clamp01(r.xMin) * w, xMax = Mathf.Clamp01(r.xMax) * w;
			float yMin = Mathf.Clamp01(r.yMin) * h, yMax = Mathf.Clamp01(r.yMax) * h;
			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}

		/// <summary>Width over height of the viewport in pixels.</summary>
		public float aspect
		{
			get
			{
				Rect p = PixelRect();
				return p.height > 0f ? p.width / p.height : 1f;
			}
		}

		/// <summary>World to camera space: camera space looks down -z, as in OpenGL.</summary>
		internal Matrix4x4 WorldToCamera()
		{
			Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			m.SetRow(2, -m.GetRow(2));
			return m;
		}

		/// <summary>Goes back to the projection from the lens settings.</summary>
		public void ResetProjectionMatrix()
		{
			customProjection = false;
		}

		/// <summary>The projection from the lens settings, unless one was assigned.</summary>
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (customProjection)
					return m_projection;
				if (orthographic)
				{
					float halfWidth = orthographicSize * aspect;
					return Matrix4x4.Ortho(-halfWidth, halfWidth, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set
			{
				m_projection = value;
				customProjection = true;
			}
		}

		/// <summary>Viewport coordinates (0..1 across the camera's rect) and, as z, the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector4 clip = projectionMatrix * WorldToCamera() * new Vector4(position.x, position.y, position.z, 1f);
			float w = clip.w == 0f ? 1e-7f : clip.w;
			float distance = -WorldToCamera().MultiplyPoint3x4(position).z;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, distance);
		}

		/// <summary>Pixel coordinates (origin bottom left) and, as z, the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect p = PixelRect();
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}

		/// <summary>The world point at the pixel position and z world units in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect p = PixelRect();
			float vx = p.width == 0f ? 0f : (position.x - p.x) / p.width;
			float vy = p.height == 0f ? 0f : (position.y - p.y) / p.height;
			return ViewportToWorld(vx, vy, position.z);
		}

		Vector3 ViewportToWorld(float x, float y, float distance)
		{
			Matrix4x4 projection = projectionMatrix;
			Vector3 depthPoint = projection.MultiplyPoint(new Vector3(0f, 0f, -distance));
			Vector3 cameraSpace = projection.inverse.MultiplyPoint(new Vector3(x * 2f - 1f, y * 2f - 1f, depthPoint.z));
			return WorldToCamera().inverse.MultiplyPoint3x4(cameraSpace);
		}

		/// <summary>The ray from the near plane through the pixel position.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(near, far - near);
		}

		/// <summary>Draws nothing (the target stays blank); raises the pre-cull and pre-render callbacks.</summary>
		public void Render()
		{
			if (onPreCull != null)
				onPreCull(this);
			if (onPreRender != null)
				onPreRender(this);
		}
	}

	public sealed partial class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			return CalculateFrustumPlanes(camera.projectionMatrix * camera.WorldToCamera());
		}
	}
}
