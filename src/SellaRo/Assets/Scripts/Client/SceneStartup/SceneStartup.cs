/*
 * Base for per-scene startup components; each one registers itself as the static Instance on
 * Awake, starts with IsDone false, and supplies its startup work as a PendingAction.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.SceneStartup
{
	public abstract class SceneStartup : MonoBehaviour
	{
		public static SceneStartup Instance;
		public bool IsDone { get; set; }

		protected SceneStartup()
		{
		}
		
		protected void Awake()
		{
			Instance = this;
			IsDone = false;
		}
		
		public abstract PendingAction DoThings();
	}
}
