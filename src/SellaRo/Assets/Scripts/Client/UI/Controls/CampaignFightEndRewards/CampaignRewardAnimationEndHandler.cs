using SellaRo.Assets.Scripts.Client.UI.Screens;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
	/// <summary>
	/// Target for an animation event; the animator calls it by name, so the method must stay public
	/// even when empty.
	/// </summary>
	public class CampaignRewardAnimationEndHandler : MonoBehaviour
	{
		///  Called by animator when reward items are displayed in place
		///  and aren't played on fly animation any more
		public void OnRewardDisplayed()
		{
		}
	}
}
