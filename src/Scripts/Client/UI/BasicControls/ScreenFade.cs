/*
 * Lists the fade kinds; Screen casts them to int for the Animator parameters.
 */
namespace Scripts.Client.UI.BasicControls
{
	public class ScreenFade
	{
		public enum FadeinTypes
		{
			None, Transparency, Scale, ClassicPopup
		}
		
		public enum FadeoutTypes
		{
			None, Transparency, Scale
		}
	}
}
