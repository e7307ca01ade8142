// Engine stand-in (replaces UnityEngine.UI): ScrollRect and InputField; they hold their position or text and raise onValueChanged.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private RectTransform m_Viewport;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private bool m_Inertia = true;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		// Content starts at its top-left corner: horizontal 0, vertical 1.
		private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
		// Where the pointer has taken the content in this drag, as if it had no ends.
		private Vector2 m_DragPosition;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// 0..1 on each axis (0 left/bottom, 1 right/top; past an end while dragged); onValueChanged gets the new position
		// when it changes.
		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set
			{
				if (m_NormalizedPosition.x == value.x && m_NormalizedPosition.y == value.y)
				{
					return;
				}
				m_NormalizedPosition = value;
				m_OnValueChanged.Invoke(value);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
		}

		// No inertia is simulated, so the content is never moving on its own.
		public void StopMovement() { }

		public virtual void OnBeginDrag(PointerEventData eventData) { m_DragPosition = m_NormalizedPosition; }

		// Moves the content with the pointer, as far as it is larger than the viewport; past an end it
		// goes on elastically, as Unity's default (Elastic) movement does.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
			{
				return;
			}
			Rect view = (m_Viewport != null ? m_Viewport : (RectTransform)transform).rect;
			Rect content = m_Content.rect;
			Vector2 position = m_NormalizedPosition;
			float hiddenWidth = content.width - view.width;
			float hiddenHeight = content.height - view.height;
			if (m_Horizontal && hiddenWidth > 0f)
			{
				m_DragPosition.x -= eventData.delta.x / hiddenWidth;
				position.x = Elastic(m_DragPosition.x, hiddenWidth, view.width);
			}
			if (m_Vertical && hiddenHeight > 0f)
			{
				m_DragPosition.y -= eventData.delta.y / hiddenHeight;
				position.y = Elastic(m_DragPosition.y, hiddenHeight, view.height);
			}
			normalizedPosition = position;
		}

		// Past an end, the content shows only part of the pointer's way there (Unity's RubberDelta).
		static float Elastic(float position, float hidden, float viewSize)
		{
			float over = (position - Mathf.Clamp01(position)) * hidden;
			return Mathf.Clamp01(position) + over * 0.55f / (Mathf.Abs(over) * 0.55f / viewSize + 1f) / hidden;
		}

		// Let go, the content comes back within its ends (at once; Unity eases it back in a moment).
		public virtual void OnEndDrag(PointerEventData eventData)
		{
			normalizedPosition = new Vector2(Mathf.Clamp01(m_NormalizedPosition.x), Mathf.Clamp01(m_NormalizedPosition.y));
		}
	}

	public class InputField : InputFieldBase { }

	// What InputField and TMP_InputField share (a base of this stand-in's own; in Unity they are
	// separate classes): the text, its limit and content type, and onValueChanged.
	public abstract class InputFieldBase : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] private string m_Text = "";
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] private ContentType m_ContentType = ContentType.Standard;
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
		public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// Characters the content type does not accept are dropped and the text is cut at
		// characterLimit; onValueChanged is raised when the text changes.
		public string text
		{
			get { return m_Text; }
			set
			{
				string newText = Filter(value ?? "");
				if (newText == m_Text)
				{
					return;
				}
				m_Text = newText;
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		// The field a touch selected last: the host's typing goes into it.
		internal static InputFieldBase s_Focused;

		// Headless, there is no keyboard focus to take.
		public void ActivateInputField() { }

		public override void Select() { s_Focused = this; }

		private string Filter(string value)
		{
			bool integer = m_ContentType == ContentType.IntegerNumber;
			bool decimalNumber = m_ContentType == ContentType.DecimalNumber;
			if (integer || decimalNumber)
			{
				StringBuilder kept = new StringBuilder();
				foreach (char c in value)
				{
					if ((c >= '0' && c <= '9') || (c == '-' && kept.Length == 0)
						|| (decimalNumber && c == '.' && kept.ToString().IndexOf('.') < 0))
					{
						kept.Append(c);
					}
				}
				value = kept.ToString();
			}
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
			{
				value = value.Substring(0, m_CharacterLimit);
			}
			return value;
		}
	}
}
