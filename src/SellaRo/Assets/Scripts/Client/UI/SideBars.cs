/*
 * Keeps one persistent object whose child images act as side bars, shown only when the screen is
 * wider than a 10:16 width-to-height ratio. The first instance registers its images in a static
 * list and survives scene loads, and later copies destroy themselves. The static ShouldShow setter
 * lets other code toggle the bars. The bars appear only when ShouldShow is set and the screen is
 * wide.
 */
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI
{
    class SideBars : MonoBehaviour
    {
        public static bool ShouldShow
        {
            set
            {
                // Setting an unchanged value does nothing: on a wide screen, Awake sets true over
                // the initial true, so ShowBars is not called and the bars keep their scene state.
                if (_shouldShow != value)
                {
                    _shouldShow = value;
                    ShowBars(_shouldShow && _wideScreen);
                }
            }
        }

        private static bool _shouldShow = true;

        private static readonly List<Image> Bars = new List<Image>();
        private static SideBars _instance = null;
        private static bool _wideScreen;


        void Awake()
        {
            // A later copy, for example one in a reloaded scene, is destroyed so only the first
            // set of bars stays registered.
            if (_instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
                Bars.AddRange(GetComponentsInChildren<Image>());
                // Compares width/height with 10/16 without division: 1440x1920 gives 23040 > 19200
                // and counts as wide, while 1200x1920 gives 19200 > 19200, which is false.
                _wideScreen = Screen.width*16 > Screen.height*10;
                ShouldShow = _wideScreen;
            }
        }

        private static void ShowBars(bool show)
        {
            foreach (Image bar in Bars)
            {
                bar.gameObject.SetActive(show);
            }
        }
    }
}
