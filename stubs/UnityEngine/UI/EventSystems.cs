// Engine stand-in (replaces UnityEngine.EventSystems): UIBehaviour, the event system, pointer event data and the handler interfaces; the host's touches (PlayerHost.Tap/Drag) reach the handlers through the event system.
using System;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
			this.eventSystem = eventSystem;
		}

		public EventSystem eventSystem { get; private set; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			button = InputButton.Left;
		}

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public InputButton button { get; set; }
		public GameObject pointerDrag { get; set; }
	}

	// One finger's way through the handlers, as Unity's touch input module sends it: the host calls Press,
	// Move and Release with the object under the finger (null where there is none).
	public class EventSystem : UIBehaviour
	{
		static PointerEventData s_Pointer;
		static GameObject s_Press;
		static bool s_EligibleForClick;
		static bool s_Dragging;

		// Pointer down on the first object up from target that handles it; the click and the drag go to
		// the first objects up from target that handle those.
		internal static void Press(GameObject target, Vector2 position)
		{
			s_Pointer = new PointerEventData(null);
			s_Pointer.position = position;
			s_Dragging = false;
			s_EligibleForClick = true;
			s_Press = ExecuteHierarchy<IPointerDownHandler>(target, (h, e) => h.OnPointerDown(e)) ?? GetEventHandler<IPointerClickHandler>(target);
			s_Pointer.pointerDrag = GetEventHandler<IDragHandler>(target);
		}

		// The finger moved: the first move begins the drag (a press elsewhere then gets its pointer up and no click).
		internal static void Move(Vector2 position)
		{
			if (s_Pointer == null)
			{
				return;
			}
			s_Pointer.delta = position - s_Pointer.position;
			s_Pointer.position = position;
			GameObject drag = s_Pointer.pointerDrag;
			if (drag == null || s_Pointer.delta == Vector2.zero)
			{
				return;
			}
			if (!s_Dragging)
			{
				Execute<IBeginDragHandler>(drag, (h, e) => h.OnBeginDrag(e));
				s_Dragging = true;
				if (s_Press != drag)
				{
					Execute<IPointerUpHandler>(s_Press, (h, e) => h.OnPointerUp(e));
					s_EligibleForClick = false;
					s_Press = null;
				}
			}
			Execute<IDragHandler>(drag, (h, e) => h.OnDrag(e));
		}

		// Pointer up on what got the press; a click when the finger is lifted over the same handler, else a
		// drop on what is under it; the drag ends.
		internal static void Release(GameObject target, Vector2 position)
		{
			if (s_Pointer == null)
			{
				return;
			}
			s_Pointer.delta = position - s_Pointer.position;
			s_Pointer.position = position;
			Execute<IPointerUpHandler>(s_Press, (h, e) => h.OnPointerUp(e));
			if (s_Press != null && s_EligibleForClick && s_Press == GetEventHandler<IPointerClickHandler>(target))
			{
				Execute<IPointerClickHandler>(s_Press, (h, e) => h.OnPointerClick(e));
			}
			else if (s_Dragging)
			{
				ExecuteHierarchy<IDropHandler>(target, (h, e) => h.OnDrop(e));
			}
			if (s_Dragging)
			{
				Execute<IEndDragHandler>(s_Pointer.pointerDrag, (h, e) => h.OnEndDrag(e));
			}
			s_Pointer = null;
			s_Press = null;
		}

		// Whether a touch can reach the object: not under a CanvasGroup (up to one that ignores its parents) with
		// blocksRaycasts off, which lets touches through to what lies beneath, or with interactable off.
		internal static bool Touchable(GameObject target)
		{
			for (Transform t = target.transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled)
				{
					if (!group.blocksRaycasts || !group.interactable)
					{
						return false;
					}
					if (group.ignoreParentGroups)
					{
						break;
					}
				}
			}
			return true;
		}

		internal static void Reset()
		{
			s_Pointer = null;
			s_Press = null;
		}

		static bool Handles<T>(Component c) where T : class
		{
			Behaviour b = c as Behaviour;
			return c is T && (b == null || b.isActiveAndEnabled);
		}

		// Every handler of T on the object; false when it has none.
		static bool Execute<T>(GameObject go, Action<T, PointerEventData> call) where T : class
		{
			if (go == null || !go.activeInHierarchy)
			{
				return false;
			}
			bool handled = false;
			foreach (Component c in go.GetComponents<Component>())
			{
				if (!Handles<T>(c))
				{
					continue;
				}
				handled = true;
				try
				{
					call(c as T, s_Pointer);
				}
				catch (Exception e)
				{
					Engine.ReportException(e, c);
				}
			}
			return handled;
		}

		static GameObject ExecuteHierarchy<T>(GameObject target, Action<T, PointerEventData> call) where T : class
		{
			GameObject handler = GetEventHandler<T>(target);
			Execute(handler, call);
			return handler;
		}

		static GameObject GetEventHandler<T>(GameObject target) where T : class
		{
			for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
			{
				foreach (Component c in t.GetComponents<Component>())
				{
					if (Handles<T>(c))
					{
						return t.gameObject;
					}
				}
			}
			return null;
		}
	}
}
