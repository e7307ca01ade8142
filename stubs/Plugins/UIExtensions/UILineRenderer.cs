// Plug-in stand-in (replaces Unity UI Extensions' UILineRenderer): a UI graphic that holds the points of a line through its RectTransform's space; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
	public class UILineRenderer : MaskableGraphic
	{
		[SerializeField]
		private Vector2[] m_points = new Vector2[0];

		/// <summary>
		/// The line's points in the local space of the RectTransform, in drawing order.
		/// </summary>
		public Vector2[] Points
		{
			get { return m_points; }
			set { m_points = value ?? new Vector2[0]; }
		}
	}
}
