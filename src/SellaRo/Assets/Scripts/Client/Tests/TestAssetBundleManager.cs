/*
 * Test component that points the asset bundle manager at a local directory and a server URL,
 * initializes it, then loads the sfx, music and menu bundles one after another while showing each
 * bundle's progress on screen. The remaining coroutines exercise ResourceManager loading calls,
 * and Start does not run them.
 */
using System;
using System.Collections;
using AssetBundles;
using Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Tests
{
	public class TestAssetBundleManager : MonoBehaviour
	{
		public string AssetBundleName = "configfiles";
		public string PrefabName = "Cube";

		public UnityEngine.Object MusicTrackPlayer;
		public UnityEngine.Object[] Materials;
		public GameObject[] Prefabs;
		public Texture2D[] Textures;
		private string _text = string.Empty;
		private IEnumerator Start()
		{
			yield return StartCoroutine(InitializeAssetBundleManager());

			yield return StartCoroutine(LoadAssetBundle("sfx", OnProgressUpdate));
			yield return StartCoroutine(LoadAssetBundle("music", OnProgressUpdate));
			yield return StartCoroutine(LoadAssetBundle("menu", OnProgressUpdate));
		}

		IEnumerator InitializeAssetBundleManager()
		{
			// Initialize AssetBundleManifest which loads the AssetBundleManifest object.
			AssetBundleManager.SetLocalBundleDirectory("/AssetBundles/");
			AssetBundleManager.SetServerBundleUrl("https://assets.example/AssetBundles/");
			var request = AssetBundleManager.Initialize();
			// Initialize can return null, and then there is nothing to wait for.
			if (request != null)
			{
				yield return StartCoroutine(request);
			}
		}

		IEnumerator LoadAssetBundle(string bundleName, Action<string, float> onProgressUpdate)
		{
			var request = AssetBundleManager.LoadBundleAsync(bundleName);
			// A null request is logged as a failure and this bundle is skipped, but Start still
			// goes on to load the next one.
			if (request == null)
			{
				Debug.LogError(string.Format("failed to load {0} bundle", bundleName));
				yield break;
			}
			// The request runs as its own coroutine while this loop polls it each frame to report
			// Progress; the label keeps the last value reported before IsDone turned true.
			StartCoroutine(request);
			while (!request.IsDone())
			{
				if (onProgressUpdate != null)
				{
					onProgressUpdate(bundleName, request.Progress);
				}
				yield return null;
			}
		}

		void OnProgressUpdate(string bundleName, float progress)
		{
			_text = "Loading " + bundleName + " progress is " + progress;
		}
		void OnGUI()
		{
			GUILayout.Label(_text);
		}

		IEnumerator TestLoadAllAssets()
		{
			var request = ResourceManager.LoadAllAssetsAsync<Texture2D>("assets/resources", "Tests/Prefabs/", ds => Textures = ds);
			yield return request.Coroutine;
		}

		IEnumerator TestMethods()
		{
			var request = ResourceManager.LoadAssetBundle("GamePlay");
			yield return request.Coroutine;

			var gemRequest= ResourceManager.InstantiatePrefabAsync("GamePlay", "Common/Prefabs/Gems/GemEarth", null, Vector3.zero);
			yield return gemRequest.Coroutine;
		}

		IEnumerator TestLoadEnergyStream()
		{
			var request= ResourceManager.LoadAssetAsync<GameObject>("GamePlay", "Common/Prefabs/ParticleEffects/EnergyStreamGold", o =>
			{
				Instantiate(o, Vector3.zero, Quaternion.identity);
			});
			yield return request.Coroutine;
		}
	}
}
