/*
 * Keeps one shared loading indicator alive while any registered PendingAction is unfinished.
 * Create instantiates the prefab when no instance exists, counts the action and subscribes to its
 * OnFinished event. Each finish decrements the count, and the indicator destroys itself at zero;
 * OnDestroy then clears Instance.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
	public class LoadingCircle : MonoBehaviour
    {
		private int _waitingCount;

		public static LoadingCircle Instance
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
                // A second instance throws in Awake instead of replacing the first.
                throw new Exception("You should have only one loading circle!");
            }
        }

		void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

        public static LoadingCircle Create(string assetBundleName, string prefabPath, PendingAction pendingAction)
        {
            if (LoadingCircle.Instance == null)
            {
                GameObject go = ResourceManager.InstantiatePrefab(assetBundleName, prefabPath, parent:null, dontDestroyOnLoad:true);
                LoadingCircle loadingCircle = go.GetComponent<LoadingCircle>();
				
				// Counting example: two actions give a count of 2; the first finish leaves 1, and
				// the second reaches 0 and destroys the circle.
				loadingCircle._waitingCount++;
				pendingAction.OnFinished += loadingCircle.OnLoadingFinished;
				
			    return loadingCircle;
            }
            else
            {
				Instance._waitingCount++;
				pendingAction.OnFinished += Instance.OnLoadingFinished;
				
                return LoadingCircle.Instance;
            }
        }
		
		private void OnLoadingFinished(PendingAction pendingAction)
		{
			// Unsubscribing means a given finish event is counted only once.
			pendingAction.OnFinished -= OnLoadingFinished;
		
			_waitingCount--;
			if (_waitingCount == 0)
			{
				Destroy(gameObject);
			}
		}
    }
}
