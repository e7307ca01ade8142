/*
 * Keeps one network problem icon alive across scene loads. Create instantiates the prefab only
 * when no instance exists; otherwise it returns the current one.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
	public class NetworkProblemIcon : MonoBehaviour
    {
		public static NetworkProblemIcon Instance
		{
			get;
			private set;
		}

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            { 
                // A duplicate destroys itself instead of throwing, unlike LoadingCircle.
                Destroy(gameObject);
            }
        }

		void OnDestroy()
		{
			// Instance is cleared only by the current instance, so a destroyed duplicate does not
			// clear it.
			if (Instance == this)
			{
				Instance = null;
			}
		}

        public static NetworkProblemIcon Create(string assetBundleName, string prefabPath)
        {
            if (NetworkProblemIcon.Instance == null)
            {
                GameObject go = ResourceManager.InstantiatePrefab(assetBundleName, prefabPath, parent:null, dontDestroyOnLoad:true);
                return go.GetComponent<NetworkProblemIcon>();
            }
            else
            {
                return NetworkProblemIcon.Instance;
            }
        }
    }
}
