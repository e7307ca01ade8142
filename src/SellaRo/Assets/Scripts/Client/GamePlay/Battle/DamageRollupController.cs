/*
 * Shows a running damage total whose font size and colour move from start values to end values as
 * the total approaches DamageThreshold. Colours are set in the Inspector as a start and end pair
 * for each of five gem elements. Start hides the text box, resets the total and fills the colour
 * maps as HSB values, so AccumulateDamage relies on Start having run. Each AccumulateDamage adds
 * to the total, restyles the text, writes the rounded number and, for positive amounts, pulses
 * this object's scale with a tween.
 */
using System.Collections.Generic;
using Assets.Scripts.Client.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Plugins;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.Assertions.Must;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Battle
{
    public class DamageRollupController : MonoBehaviour
    {
        public UnityEngine.UI.Text DamageTextBox;
        public Color GoldStartColor;
        public Color GoldEndColor;
        public Color WoodStartColor;
        public Color WoodEndColor;
        public Color WaterStartColor;
        public Color WaterEndColor;
        public Color FireStartColor;
        public Color FireEndColor;
        public Color EarthStartColor;
        public Color EarthEndColor;
        public int StartFontSize;
        public int EndFontSize;
        public int DamageRollupSpeed;
        public float DamageRollUpPulseScale;

        private float _totalDamage;

        public int DamageThreshold;
        
        /// <summary>
        /// Holds only Gold, Wood, Water, Fire and Earth, so looking up any other element throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<GemElement, HSBColor> _startColorMap = new Dictionary<GemElement, HSBColor>();
        private readonly Dictionary<GemElement, HSBColor> _endColorMap = new Dictionary<GemElement, HSBColor>();

        public void AccumulateDamage(GemElement element, float damage)
        {
            _totalDamage += damage;

            // Once the total reaches the threshold, the end style is applied directly rather than
            // extrapolated past it.
            if (_totalDamage >= DamageThreshold)
            {
                DamageTextBox.fontSize = EndFontSize;
                DamageTextBox.color = _endColorMap[element].ToColor();
            }
            else
            {
                // For example, a threshold of 1000 and a total of 250 give a progress of 0.25;
                // with font sizes 40 and 80, the cast below gives 50.
                float progress = _totalDamage / DamageThreshold;
                
                // Colour is interpolated in HSB space, not RGB, so hue shifts along the colour
                // wheel between the two ends.
                HSBColor currentColor = HSBColor.Lerp(_startColorMap[element], _endColorMap[element], progress);
                Color currentColorRgb = currentColor.ToColor();

                int currentFontSize = (int)Mathf.Lerp(StartFontSize, EndFontSize, progress);

                DamageTextBox.fontSize = currentFontSize;
                DamageTextBox.color = currentColorRgb;
            }

            // The float total is rounded to the nearest integer only for display; fractional
            // damage keeps accumulating.
            DamageTextBox.text = Mathf.RoundToInt(_totalDamage).ToString();

            // Zero or negative amounts still restyle and rewrite the text, but do not pulse.
            if (damage > 0)
            {
                DamageTextPulse();
            }
        }

        void Update()
        {
           
        }

        /// <summary>
        /// Clears only the total, the font size and the text; colour, scale and the text box's
        /// active state are left as they were.
        /// </summary>
        public void Reset()
        {
            _totalDamage = 0;

            DamageTextBox.fontSize = StartFontSize;
            DamageTextBox.text = string.Empty;
        }

        void Start ()
        {
            // The text box starts hidden, and nothing in this class turns it back on.
            DamageTextBox.gameObject.SetActive(false);
            Reset();
            
            // Dictionary.Add throws on duplicate keys, so clearing first lets Start rebuild the
            // maps safely.
            _startColorMap.Clear();
            _startColorMap.Add(GemElement.Gold, new HSBColor(GoldStartColor));
            _startColorMap.Add(GemElement.Wood, new HSBColor(WoodStartColor));
            _startColorMap.Add(GemElement.Water, new HSBColor(WaterStartColor));
            _startColorMap.Add(GemElement.Fire, new HSBColor(FireStartColor));
            _startColorMap.Add(GemElement.Earth, new HSBColor(EarthStartColor));
            
            _endColorMap.Clear();
            _endColorMap.Add(GemElement.Gold, new HSBColor(GoldEndColor));
            _endColorMap.Add(GemElement.Wood, new HSBColor(WoodEndColor));
            _endColorMap.Add(GemElement.Water, new HSBColor(WaterEndColor));
            _endColorMap.Add(GemElement.Fire, new HSBColor(FireEndColor));
            _endColorMap.Add(GemElement.Earth, new HSBColor(EarthEndColor));
        }

        private void DamageTextPulse()
        {
            // Tweens the whole object's scale from DamageRollUpPulseScale back to 1 over the gem
            // burst duration from GemBoardSettings, with no completion callback.
            ITweenHelper.ValueTo(
                gameObject,
                DamageRollUpPulseScale,
                1f,
                GemBoardSettings.Instance.GemBurstDefaultDuration,
                iTween.LoopType.none,
                iTween.EaseType.easeInQuart,
                (value) =>
                {
                    transform.localScale = new Vector3(value, value, 1f);
                },
                null
            );
        }
        
        void OnDestroy()
        {
            // Stops tweens on this object so no pending tween callback runs against a destroyed
            // transform.
            iTween.Stop(gameObject);
        }
    }
    
}
