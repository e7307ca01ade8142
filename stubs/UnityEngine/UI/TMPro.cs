// Engine stand-in (replaces TextMesh Pro): TMP_Text, TMP_InputField and TMP_Dropdown; they hold their text, options and selection and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	// Not abstract here (it is in TextMesh Pro), so a blank placeholder of this declared type can be made.
	public class TMP_Text : MaskableGraphic, IHostText
	{
		[SerializeField] private string m_text = "";
		[SerializeField] private float m_fontSize = 36f;
		[SerializeField] private Color32 m_faceColor = new Color32(255, 255, 255, 255);

		public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
		public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }

		// The face colour of the text's material, apart from the vertex colour (color).
		public Color32 faceColor { get { return m_faceColor; } set { m_faceColor = value; } }

		public void SetText(string sourceText)
		{
			text = sourceText;
		}

		string IHostText.HostText { get { return m_text; } }
	}

	public class TMP_InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] private string m_Text = "";
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] private ContentType m_ContentType = ContentType.Standard;
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
		public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public bool isFocused { get; private set; }

		// Characters the content type does not accept are dropped and the text is cut at
		// characterLimit; onValueChanged is raised when the text changes.
		public string text
		{
			get { return m_Text; }
			set
			{
				string newText = InputText.Filter(value, m_CharacterLimit,
					m_ContentType == ContentType.IntegerNumber,
					m_ContentType == ContentType.DecimalNumber);
				if (newText == m_Text)
				{
					return;
				}
				m_Text = newText;
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		public void ActivateInputField()
		{
			isFocused = true;
		}

		// Editing ends: onEndEdit gets the text.
		public void DeactivateInputField()
		{
			if (!isFocused)
			{
				return;
			}
			isFocused = false;
			m_OnEndEdit.Invoke(m_Text);
		}
	}

	public class TMP_Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] private string m_Text;

			public OptionData() { }
			public OptionData(string text) { m_Text = text; }

			public string text { get { return m_Text; } set { m_Text = value; } }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] private List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] private int m_Value;
		[SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

		public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// The index of the chosen option, kept within the options; onValueChanged is raised when
		// it changes.
		public int value
		{
			get { return m_Value; }
			set
			{
				int newValue = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
				if (newValue == m_Value)
				{
					return;
				}
				m_Value = newValue;
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public void AddOptions(List<OptionData> options)
		{
			m_Options.AddRange(options);
		}

		public void AddOptions(List<string> options)
		{
			foreach (string option in options)
			{
				m_Options.Add(new OptionData(option));
			}
		}
	}
}
