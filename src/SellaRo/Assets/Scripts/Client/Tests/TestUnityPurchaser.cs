/*
 * Drives UnityPurchaser for a test user. Start subscribes to the purchaser's static events, sets
 * UserId, then calls Initialize. The purchase button stays disabled until the initialized event
 * fires. A click disables it again and buys DiamondPack1. Success or failure re-enables it and
 * logs the rewards or the error. OnDestroy detaches the purchase and initialization handlers.
 */
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Tests
{
	public class TestUnityPurchaser : MonoBehaviour 
	{
		public int TestUserId;
		public Button ButtonPurchase;

		void Start()
		{
			// Disabled until PurchaserInitialized runs, so no purchase is attempted before
			// initialization.
			ButtonPurchase.interactable = false;

			UnityPurchaser.PurchaseFailedHandler += OnPurchaseFailed;
			UnityPurchaser.PurchaseSuccessHandler += OnPurchaseSuccess;
			UnityPurchaser.InitializeFailedHandler += PurchaserInitializeFailed;
			UnityPurchaser.InitializedHandler += PurchaserInitialized;
			UnityPurchaser.NetworkErrorHandler += OnNetworkError;
			UnityPurchaser.LogHandler += Log;
			// UserId is assigned before Initialize is called.
			UnityPurchaser.UserId = TestUserId;
			UnityPurchaser.Initialize();

			ButtonPurchase.onClick.AddListener(OnButtonPurchaseClicked);
		}

		void OnNetworkError(string error, string errorDetails)
		{
			Debug.Log("Network error! " + error + "; " + errorDetails);
		}

		void OnButtonPurchaseClicked()
		{
			// Disabling here blocks a second click until OnPurchaseSuccess or OnPurchaseFailed
			// re-enables the button.
			ButtonPurchase.interactable = false;
			UnityPurchaser.Instance.PurchaseProduct(PurchaseCommon.RealMoneyProductType.DiamondPack1);
		}

		void OnPurchaseFailed(Product product, string error)
		{
			ButtonPurchase.interactable = true;
			Debug.Log("Failed to buy product because " + error);
		}

		void OnPurchaseSuccess(Product product, List<ClientRewardBase> items)
		{
			ButtonPurchase.interactable = true;
			Debug.Log("Purchase success for " + product);

			Debug.Log("You got:");
			// Each granted reward is logged through its ToString.
			foreach (ClientRewardBase item in items)
			{
				Debug.Log(item.ToString());
			}
		}

		void PurchaserInitializeFailed(InitializationFailureReason reason)
		{
			Debug.Log("Purchaser initialize failed because " + reason);
		}

		void PurchaserInitialized(UnityPurchaser purchaser)
		{
			ButtonPurchase.interactable = true;
			Debug.Log("Purchaser initialized.");
		}

		void Log(string message)
		{
			Debug.Log("**************************");
			Debug.Log(message);
			Debug.Log("**************************");
		}

		void OnDestroy()
		{
			// The events are static and would otherwise keep calling into this destroyed
			// component.
			UnityPurchaser.PurchaseFailedHandler -= OnPurchaseFailed;
			UnityPurchaser.PurchaseSuccessHandler -= OnPurchaseSuccess;
			UnityPurchaser.InitializeFailedHandler -= PurchaserInitializeFailed;
			UnityPurchaser.InitializedHandler -= PurchaserInitialized;
		}
	}
}
