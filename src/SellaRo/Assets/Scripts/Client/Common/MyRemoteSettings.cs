/*
 * Holds the Apple and Google Play store page addresses. Initialize sets built-in defaults and
 * subscribes to Unity Remote Settings, and each Updated event reloads both values. Before
 * Initialize runs, both properties are null.
 */
using System;
using System.Text;
using UnityEngine;
using Object = System.Object;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public static class MyRemoteSettings
    {
        public static string AppUrl_AppleStore { get; private set; }
        public static string AppUrl_GooglePlayStore { get; private set; }
        
        public static void Initialize()
        {
            AppUrl_AppleStore = "https://itunes.apple.com/app/example-game/id0000000000?ls=1&mt=8";
            AppUrl_GooglePlayStore = "http://play.google.com/store/apps/details?id=com.example.game";
            RemoteSettings.Updated += RemoteSettingsOnUpdated;
        }
        
        private static void RemoteSettingsOnUpdated()
        {
            // A key missing from the fetched settings falls back to the same default that
            // Initialize assigned.
            AppUrl_AppleStore = RemoteSettings.GetString("AppUrl_AppleStore", "https://itunes.apple.com/app/example-game/id0000000000?ls=1&mt=8");
            AppUrl_GooglePlayStore = RemoteSettings.GetString("AppUrl_GooglePlayStore", "http://play.google.com/store/apps/details?id=com.example.game");
        }
    }
}
