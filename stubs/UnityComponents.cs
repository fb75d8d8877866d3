// Stand-in for Unity's physics (trigger colliders and their messages, OverlapSphere, Rigidbody), its rendering and
// audio components, and its UI (Button, Text, Image, CanvasGroup, EventSystem, UnityEvent). There is no renderer and
// no sound device: these hold what the scripts set, and each AudioSource.Play is recorded in Engine.heard.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal abstract bool Meets(Vector3 center, float radius);

		internal bool Valid { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal Vector3 worldCenter { get { return transform.position + transform.rotation * center; } }

		/// <summary>
		/// The radius ignores the object's scale here; Unity scales a sphere collider with its
		/// transform.
		/// </summary>
		internal override bool Meets(Vector3 c, float r)
		{
			return Vector3.Distance(worldCenter, c) <= radius + r;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>
		/// The box here ignores rotation and scale; Unity's box turns and scales with its
		/// transform.
		/// </summary>
		internal Vector3 min { get { return transform.position + center - size / 2f; } }
		internal Vector3 max { get { return transform.position + center + size / 2f; } }

		internal override bool Meets(Vector3 c, float r)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			Vector3 p = new Vector3(Mathf.Clamp(c.x, lo.x, hi.x), Mathf.Clamp(c.y, lo.y, hi.y), Mathf.Clamp(c.z, lo.z, hi.z));
			return Vector3.Distance(p, c) <= r;
		}
	}

	public class Rigidbody : Component
	{
		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		/// <summary>
		/// Sets the rotation at once; Unity applies MoveRotation in its next physics step.
		/// </summary>
		public void MoveRotation(Quaternion rot)
		{
			transform.rotation = rot;
		}
	}

	public static class Physics
	{
		static bool Meets(Collider a, Collider b)
		{
			SphereCollider sphere = a as SphereCollider ?? b as SphereCollider;
			if (sphere != null)
			{
				return (sphere == a ? b : a).Meets(sphere.worldCenter, sphere.radius);
			}
			BoxCollider boxA = (BoxCollider)a;
			BoxCollider boxB = (BoxCollider)b;
			Vector3 aMin = boxA.min, aMax = boxA.max, bMin = boxB.min, bMax = boxB.max;
			return aMin.x <= bMax.x && bMin.x <= aMax.x && aMin.y <= bMax.y && bMin.y <= aMax.y && aMin.z <= bMax.z && bMin.z <= aMax.z;
		}

		static Collider[] All()
		{
			return Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return All().Where(c => c.Meets(position, radius)).ToArray();
		}

		static void Tell(Collider to, Collider other, string message)
		{
			foreach (MonoBehaviour mb in to.gameObject.components.OfType<MonoBehaviour>().ToArray())
			{
				if (mb.awoken && to.gameObject.activeInHierarchy)
				{
					Engine.Send(mb, message, other);
				}
			}
		}

		/// <summary>After a frame's updates: pairs with a trigger that begin to overlap get OnTriggerEnter, ones that stop get OnTriggerExit.</summary>
		internal static void Triggers(HashSet<Tuple<Collider, Collider>> touching)
		{
			Collider[] all = All();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < all.Length; i++)
			{
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					// Any overlapping pair with a trigger gets messages here; Unity also needs a
					// Rigidbody on one of the two.
					if ((a.isTrigger || b.isTrigger) && a.Valid && b.Valid && Meets(a, b))
					{
						Tuple<Collider, Collider> pair = Tuple.Create(a, b);
						now.Add(pair);
						if (!touching.Contains(pair))
						{
							Tell(a, b, "OnTriggerEnter");
							Tell(b, a, "OnTriggerEnter");
						}
					}
				}
			}
			foreach (Tuple<Collider, Collider> pair in touching.Where(p => !now.Contains(p) && p.Item1.Valid && p.Item2.Valid).ToArray())
			{
				Tell(pair.Item1, pair.Item2, "OnTriggerExit");
				Tell(pair.Item2, pair.Item1, "OnTriggerExit");
			}
			touching.Clear();
			touching.UnionWith(now);
		}
	}

	public class Sprite : Object
	{
	}

	public class Material : Object
	{
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer
	{
		Material m_Material;

		public Material material
		{
			get { return m_Material ?? (m_Material = new Material()); }
			set { m_Material = value; }
		}
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public float pitch = 1f;
		float m_Start = -1f;

		public float time { get { return isPlaying ? Time.unscaledTime - m_Start : 0f; } }

		public bool isPlaying
		{
			get { return m_Start >= 0 && clip != null && (loop || Time.unscaledTime - m_Start < clip.length); }
		}

		public void Play()
		{
			m_Start = Time.unscaledTime;
			if (clip != null)
			{
				Engine.heard.Add(clip.name);
			}
		}

		public void Stop()
		{
			m_Start = -1f;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>A listener set in the inspector: kept in the scene or prefab, so it is copied with it.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
	}

	[Serializable]
	public class UnityEvent
	{
		[SerializeField] List<PersistentCall> m_Calls = new List<PersistentCall>();
		List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_Listeners.Add(call);
		}

		public void AddPersistentListener(Object target, string methodName)
		{
			m_Calls.Add(new PersistentCall { target = target, methodName = methodName });
		}

		public void Invoke()
		{
			foreach (PersistentCall call in m_Calls.ToArray())
			{
				if (call.target)
				{
					Engine.Guard(() => Engine.Method(call.target.GetType(), call.methodName, 0).Invoke(call.target, null));
				}
			}
			foreach (UnityAction listener in m_Listeners.ToArray())
			{
				Engine.Guard(() => listener());
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } }
	}

	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		public Sprite sprite;

		/// <summary>
		/// Does nothing here; Unity resizes the image to its sprite's size.
		/// </summary>
		public void SetNativeSize()
		{
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
		public int pixelDragThreshold = 10;
		GameObject m_Selected;

		public GameObject currentSelectedGameObject { get { return m_Selected; } }

		public void SetSelectedGameObject(GameObject selected)
		{
			m_Selected = selected;
		}

		public bool IsPointerOverGameObject()
		{
			// Returns a flag the host sets; Unity tests the pointer against the UI under it.
			return Engine.pointerOverUI;
		}

		void OnEnable()
		{
			current = this;
		}
	}
}
