// Engine stand-in (replaces UnityEngine.UI): Graphic, MaskableGraphic, Image, Text and Mask; they hold what they show (colour, material, sprite, fill, text), nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Graphic and MaskableGraphic are not abstract here (they are in Unity), so a blank placeholder
	// of a field declared with one of these types can be made.
	[RequireComponent(typeof(CanvasRenderer))]
	public class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private Material m_Material;
		[NonSerialized] private CanvasRenderer m_CanvasRenderer;
		private static Material s_DefaultGraphicMaterial;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }

		// The material set on this graphic, or else the default one every graphic shares.
		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
			set { m_Material = value; }
		}

		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultGraphicMaterial == null)
				{
					s_DefaultGraphicMaterial = new Material(Shader.Find("UI/Default"));
				}
				return s_DefaultGraphicMaterial;
			}
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				if (m_CanvasRenderer == null)
				{
					m_CanvasRenderer = GetComponent<CanvasRenderer>();
					if (m_CanvasRenderer == null)
					{
						m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
					}
				}
				return m_CanvasRenderer;
			}
		}
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1f;
		[NonSerialized] private Sprite m_OverrideSprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

		// Shown instead of sprite while set; reading it gives sprite when none is set.
		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
			set { m_OverrideSprite = value; }
		}

		// Kept within 0..1, as Unity does.
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class Text : MaskableGraphic, IHostText
	{
		[SerializeField] private string m_Text = "";
		[SerializeField] private int m_FontSize = 14;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

		string IHostText.HostText { get { return m_Text; } }
	}

	public class Mask : UIBehaviour { }
}
