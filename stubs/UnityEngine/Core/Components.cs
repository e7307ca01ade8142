// Engine stand-in (replaces UnityEngine's built-in components, Ray and Physics): renderers, particle systems, audio, camera and rigid bodies that hold their values without drawing, sounding or simulating.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_Material;
		[NonSerialized] bool m_OwnMaterial;
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public string sortingLayerName { get; set; } = "Default";

		public int sortingOrder { get; set; }

		// Reading material gives this renderer its own copy of the shared one, as the engine does.
		public Material material
		{
			get
			{
				if (!m_OwnMaterial)
				{
					m_Material = m_Material == null ? new Material() : new Material(m_Material);
					m_OwnMaterial = true;
				}
				return m_Material;
			}
			set
			{
				m_Material = value;
				m_OwnMaterial = true;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		internal float m_RateOverTime = 10f;

		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant) { this.constant = constant; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_System;

			internal EmissionModule(ParticleSystem system) { m_System = system; }

			public MinMaxCurve rateOverTime { get { return new MinMaxCurve(m_System.m_RateOverTime); } set { m_System.m_RateOverTime = value.constant; } }
		}

		public EmissionModule emission { get { return new EmissionModule(this); } }

		public Color startColor { get; set; } = Color.white;
	}

	// Plays nothing; isPlaying holds for the clip's length of game time (for ever when looping), and while a one-shot clip lasts.
	public class AudioSource : Behaviour
	{
		double m_PlayStart = -1;
		double m_OneShotEnd = -1;

		public AudioClip clip { get; set; }

		public float volume { get; set; } = 1f;

		public bool loop { get; set; }

		public bool isPlaying
		{
			get
			{
				if (!isActiveAndEnabled) { return false; }
				bool main = m_PlayStart >= 0 && clip != null && (loop || Time.s_Time < m_PlayStart + clip.length);
				return main || Time.s_Time < m_OneShotEnd;
			}
		}

		public void Play() { m_PlayStart = Time.s_Time; }

		public void Stop()
		{
			m_PlayStart = -1;
			m_OneShotEnd = -1;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null) { m_OneShotEnd = Math.Max(m_OneShotEnd, Time.s_Time + clip.length); }
		}
	}

	// Projects with its transform, field of view or orthographic size and Screen's size.
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Objects)
				{
					if (go.CompareTag("MainCamera") && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) { return c; }
					}
				}
				return null;
			}
		}

		public bool orthographic { get; set; }

		public float orthographicSize { get; set; } = 5f;

		public float fieldOfView { get; set; } = 60f;

		public float nearClipPlane { get; set; } = 0.3f;

		public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

		// Half extents of the view at distance z (in camera space).
		Vector2 HalfExtents(float z)
		{
			float halfHeight = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			return new Vector2(halfHeight * aspect, halfHeight);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtents(local.z);
			float x = half.x == 0f ? 0.5f : local.x / half.x * 0.5f + 0.5f;
			float y = half.y == 0f ? 0.5f : local.y / half.y * 0.5f + 0.5f;
			return new Vector3(x, y, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtents(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		// Pixels from the bottom left of the screen; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 origin = orthographic ? near - transform.forward * nearClipPlane : transform.position;
			return new Ray(origin, (near - origin).normalized);
		}
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	// Holds velocity and the forces applied to it; there is no physics simulation.
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }

		public Vector3 angularVelocity { get; set; }

		public float mass { get; set; } = 1f;

		public float drag { get; set; }

		public bool isKinematic { get; set; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force, mode); }

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += Change(torque, mode); }

		Vector3 Change(Vector3 v, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return v * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
				case ForceMode.Impulse: return v / mass;
				default: return v;
			}
		}
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
	}

	public class SpringJoint : Joint
	{
		public float spring { get; set; } = 2f;

		public float damper { get; set; } = 0.2f;
	}

	// The physics value type used by Camera.ScreenPointToRay and Physics.Raycast.
	public struct Ray
	{
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin { get; set; }

		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }

		public Rigidbody rigidbody { get; set; }
	}

	// There are no collision shapes to hit: a ray hits nothing.
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
	}
}
