// Engine stand-in (replaces UnityEngine.SpriteRenderer): holds the sprite and the tint it would draw with, drawing nothing.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }

		public Color color { get; set; } = Color.white;
	}
}
