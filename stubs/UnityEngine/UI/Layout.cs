// Engine stand-in (replaces UnityEngine.UI): layout components; they hold their settings, no layout pass is run.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		[SerializeField] private float m_MinWidth = -1f;
		[SerializeField] private float m_MinHeight = -1f;
		[SerializeField] private float m_PreferredWidth = -1f;

		public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
		public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
		public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] private TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		/// <summary>
		/// In this stub, setting childAlignment only stores the value, while Unity's LayoutGroup
		/// also marks the layout for rebuild.
		/// </summary>
		public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		[SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
		[SerializeField] private int m_ConstraintCount = 2;

		public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
		public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
	}
}
