/*
 * Queues floating combat text (damage, heal, cure, attribute change, buff or debuff notices,
 * energy charge) and spawns each as a prefab under this object. The public Create methods wrap
 * their arguments in a TextDisplayRequest subclass and only add it to a pending list. Update
 * handles all requests whose CanDelay is false in the frame it sees them, and releases delayable
 * ones one at a time, oldest first, with at least 0.3 seconds between them. Each request's Process
 * loads its prefab through ResourceManager and fills in its text or icon. OnDestroy empties the
 * queue and the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Common.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.GamePlay.Battle;
using Scripts.Client.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Client.GamePlay.Battle
{
    
    public class DamageTextController : MonoBehaviour
    {
        /// <summary>
        /// Pending requests in insertion order; non-delayable entries never survive past the Update
        /// that first sees them, so only delayable ones wait here.
        /// </summary>
        private readonly List<TextDisplayRequest> _pendingTextDisplayRequests = new List<TextDisplayRequest>();
        /// <summary>
        /// Seconds left before the next delayable request may be shown; it starts at 0, so the
        /// first delayed request is shown on the first Update that finds one.
        /// </summary>
        private float _countDown;

        void Start()
        {
        }

        /// <summary>
        /// Only enqueues the request; nothing appears until Update runs, even for a request with
        /// CanDelay false.
        /// </summary>
        public void CreateDamageText(TextDisplayRequest textDisplayRequest)
        {
            
            _pendingTextDisplayRequests.Add(textDisplayRequest);
        }
        
        void Update()
        {
            // ToList takes a snapshot so that removing items from the pending list inside the loop
            // does not change the sequence being enumerated.
            List<TextDisplayRequest> readyRequests = _pendingTextDisplayRequests.Where(r => !r.CanDelay).ToList();
            foreach (TextDisplayRequest textDisplayRequest in readyRequests)
            {
                // The request is removed before Process runs, so a Process that throws is not
                // retried on later frames.
                _pendingTextDisplayRequests.Remove(textDisplayRequest);
                textDisplayRequest.Process(this);
            }
            
            // While the timer runs, it counts down and is clamped at 0; the next delayed request
            // is released on a later frame, so the real gap is 0.3 seconds plus up to one frame.
            if (_countDown > 0)
            {
                _countDown = Mathf.Max(0f, _countDown - Time.deltaTime);
            }
            else if (Mathf.Approximately(_countDown, 0f)
                && _pendingTextDisplayRequests.Count > 0)
            {
                // Index 0 is the oldest request left after the non-delayable ones were drained
                // above.
                TextDisplayRequest textDisplayRequest = _pendingTextDisplayRequests[0];
                _pendingTextDisplayRequests.Remove(textDisplayRequest);
                
                textDisplayRequest.Process(this);

                // This starts the gap before the next delayed request; e.g. at 0.1 s per frame the
                // timer reads 0.2, 0.1 and then about 0 over the next three frames.
                _countDown = 0.3f;
            }
        }

        private void OnDestroy()
        {
            _countDown = 0f;
            _pendingTextDisplayRequests.Clear();

        }

        
        /// <summary>
        /// A negative initialDamage marks a heal: -25 becomes a heal text of "+25". In that case
        /// element, victimElement, finalDamage and isCriticalHit are ignored. Otherwise a damage
        /// request is built, with strong and weak taken from how element compares to victimElement.
        /// </summary>
        public void CreateDamageText(GemElement element, GemElement victimElement, int initialDamage, int finalDamage, bool isCriticalHit, bool removeDebuff, bool canDelayDisplay = false)
        {
            if (initialDamage < 0)
            {
                CreateDamageText(
                    new HealTextReuqest
                    {
                        HealAmount = -initialDamage,
                        RemoveDebuff = removeDebuff,
                        CanDelay = canDelayDisplay,
                    });
            }
            else
            {
                CreateDamageText(
                    new DamageTextRequest
                    {
                        IsStrong = element.IsSuperior(victimElement),
                        IsWeak = element.IsInferior(victimElement),
                        InitialDamage = initialDamage,
                        FinalDamage = finalDamage,
                        IsCritical = isCriticalHit,
                        CanDelay = canDelayDisplay,
                    });
            }
        }
        
        /// <summary>
        /// With equal values it calls onComplete at once. Otherwise a 0.05 second easeInQuart tween
        /// runs from 0 to 1 and scales the text from 1 toward 1.5 when the final damage is higher,
        /// or toward 2/3 when it is lower, and then calls onComplete.
        /// </summary>
        private void PulseDamage(TMP_Text damageText, int initialDamage, int finalDamage, Action onComplete)
        {
            // Can't pulse if finalDamage and initialDamage are the same
            if (initialDamage == finalDamage)
            {
                onComplete();
                return;
            }

            // The equal case has already returned, so here scaleUp means finalDamage is strictly
            // greater.
            bool scaleUp = finalDamage >= initialDamage;

            ITweenHelper.ValueTo(
            damageText.gameObject,
            0f,
            1f,
            0.05f,
            iTween.LoopType.none,
            iTween.EaseType.easeInQuart,
            value =>
            {
                // For example, a tween value of 0.5 gives a scale of 1.25 when scaling up, or
                // about 0.83 when scaling down.
                float finalScale = scaleUp ? Mathf.Lerp(1f, 1.5f, value) : Mathf.Lerp(1f, 2f/3f, value);
                damageText.transform.localScale = new Vector3(finalScale, finalScale, 1f);
            },
            onComplete
        );
        }
        
        /// <summary>
        /// Waits stayDuration seconds, then moves the legacy UI Text up by floatDistance while
        /// fading its alpha from 1 to 0 over floatUpDuration, and destroys its object. The loop
        /// exits once elapsed time passes the duration, so the last frame drawn may stop just short
        /// of the target.
        /// </summary>
        private IEnumerator DoTextFloatUp (UnityEngine.UI.Text damageText, float stayDuration, float floatUpDuration, float floatDistance)
        {
            float timeElapsed = 0;
            // stay before float
            while (timeElapsed <= stayDuration)
            {
                timeElapsed += Time.deltaTime;
                yield return null;
            }

            timeElapsed = 0f;
            
            // Start and target are read after the wait, so any movement during the stay phase is
            // kept as the base. For example, floatUpDuration 1 and an elapsed time of 0.5 put the
            // text halfway up at alpha 0.5.
            Vector3 startupPosition = damageText.transform.localPosition;
            Vector3 targetPosition = damageText.transform.localPosition + new Vector3(0f, floatDistance, 0f);
            // float up and fade
            while (timeElapsed <= floatUpDuration)
            {
                // Transform position
                Vector3 newPosition = Vector3.Lerp(startupPosition, targetPosition, timeElapsed / floatUpDuration);
                float newTransparency = Mathf.Lerp(1f, 0f, timeElapsed / floatUpDuration);
                damageText.transform.localPosition = newPosition;
                damageText.canvasRenderer.SetAlpha(newTransparency);
                
                timeElapsed += Time.deltaTime;
                yield return null;
            }
            
            // Destroy self
            Destroy (damageText.gameObject);
        }

        /// <summary>
        /// Always delayable, so attribute icons go through the 0.3 second queue with the other
        /// delayable requests.
        /// </summary>
        public void CreateAttributeChangeText(HeroAttributeChangeType type)
        {
            CreateDamageText(
                new AttributeChangeRequest
                {
                    CanDelay = true, 
                    AttributeChangeType = type
                });
        }

        /// <summary>
        /// Always delayable; positive defaults to false, which selects the debuff prefab.
        /// </summary>
        public void CreateBuffNotification(string buffText, bool positive = false)
        {
            CreateDamageText(
                new DebuffNotificationRequest
                {
                    CanDelay = true,
                    BuffText = buffText,
                    Positive = positive
                });
        }
        
        /// <summary>
        /// Always delayable, like the attribute and buff notices.
        /// </summary>
        public void CreateEnergyChargeText(int energy)
        {
            CreateDamageText(
                new EnergyChargeRequest
                {
                    CanDelay = true,
                    Energy = energy,
                });
        }
        
        
        /// <summary>
        /// Each value maps to one icon and one arrow direction in HeroAttributeChanged.Setup, which
        /// throws for anything not listed here.
        /// </summary>
        public enum HeroAttributeChangeType
        {
            AttackIncrease,
            AttackDecrease,
            DefenceIncrease,
            DefenceDecrease,
            MaxHpIncrease,
            MaxHpDecrease,
            SpeedIncrease,
            SpeedDecrease,
            CriticalChanceIncrease,
            CriticalChanceDecrease,
            SkillDamageIncrease,
            SkillDamageDecrease,
        }
        
        /// <summary>
        /// Base type for queued texts. CanDelay false means the text is shown on the next Update;
        /// true means it waits its turn in the timed queue.
        /// </summary>
        public abstract class TextDisplayRequest
        {
            public bool CanDelay;

            /// <summary>
            /// Instantiates and fills this request's prefab under the given controller's
            /// GameObject.
            /// </summary>
            public abstract void Process(DamageTextController damageTextController);
        }
        
        public class DamageTextRequest : TextDisplayRequest
        {
            public bool IsStrong;
            public bool IsWeak;
            public int InitialDamage;
            public int FinalDamage;
            public bool IsCritical;
            
            /// <summary>
            /// The prefab name is built from flags: critical and strong gives
            /// "DamageTextCriticalStrong". Strong wins when both IsStrong and IsWeak are set. A
            /// negative InitialDamage uses "HealText" instead. The overload above never passes a
            /// negative InitialDamage.
            /// </summary>
            public override void Process(DamageTextController damageTextController)
            {
                string strongText = IsStrong ? "Strong" : (IsWeak ? "Weak" : string.Empty);
                string finalPrefabText = InitialDamage < 0 ? "HealText" : $"DamageText{(IsCritical ? "Critical" : string.Empty)}{strongText}";
                
                // The prefab is parented to the controller, so every text appears at the
                // controller's position.
                GameObject newTextObject = ResourceManager.InstantiateRectTransformPrefab("GamePlay", $"Common/Prefabs/HeroCards/{finalPrefabText}", damageTextController.gameObject, Vector2.zero);
                // The local transform is reset so the text sits centred at unit scale, whatever
                // values the prefab was saved with.
                newTextObject.transform.localPosition = Vector3.zero;
                newTextObject.transform.localScale = Vector3.one;
                newTextObject.transform.localRotation = Quaternion.identity;

                // The prefab must carry a DamageText component; its DamageTextBox is the label
                // that gets written.
                TMP_Text newTextText = newTextObject.GetComponent<DamageText>().DamageTextBox;

                // A negative FinalDamage is shown as a gain: -30 becomes "+30", while 45 stays
                // "45".
                if (FinalDamage < 0)
                {
                    newTextText.text = $"+{(-FinalDamage).ToString()}";
                }
                else
                {
                    newTextText.text = $"{FinalDamage.ToString()}";
                }
            }
        }
        
        public class HealTextReuqest : TextDisplayRequest
        {
            public int HealAmount;
            public bool RemoveDebuff;

            /// <summary>
            /// RemoveDebuff selects the CureText prefab instead of HealText. Either way the label
            /// reads "+" followed by HealAmount.
            /// </summary>
            public override void Process(DamageTextController damageTextController)
            {
                string textPrefabName = RemoveDebuff ? "CureText" : "HealText";
                GameObject newTextObject = ResourceManager.InstantiateRectTransformPrefab("GamePlay", $"Common/Prefabs/HeroCards/{textPrefabName}", damageTextController.gameObject, Vector2.zero);
                newTextObject.transform.localPosition = Vector3.zero;
                newTextObject.transform.localScale = Vector3.one;
                newTextObject.transform.localRotation = Quaternion.identity;

                TMP_Text newTextText = newTextObject.GetComponent<DamageText>().DamageTextBox;
                newTextText.text = $"+{HealAmount}";
            }
        }
        
        public class AttributeChangeRequest : TextDisplayRequest
        {
            public HeroAttributeChangeType AttributeChangeType;
            
            public override void Process(DamageTextController damageTextController)
            {
                GameObject newTextObject = ResourceManager.InstantiateRectTransformPrefab("GamePlay", "Common/Prefabs/HeroCards/AttributeChanged", damageTextController.gameObject, Vector2.zero);
                newTextObject.transform.localPosition = Vector3.zero;
                newTextObject.transform.localScale = Vector3.one;
                newTextObject.transform.localRotation = Quaternion.identity;
                
                // Setup picks the icon and arrow sprites and throws ArgumentOutOfRangeException
                // for a value it does not handle.
                HeroAttributeChanged container = newTextObject.GetComponent<HeroAttributeChanged>();
                container.Setup(AttributeChangeType);
            }
        }
        
        public class DebuffNotificationRequest : TextDisplayRequest
        {
            public string BuffText;
            public bool Positive;
            
            /// <summary>
            /// Unlike the damage and heal requests, this one keeps the prefab's own transform
            /// values.
            /// </summary>
            public override void Process(DamageTextController damageTextController)
            {
                string prefabPath = Positive
                    ? "Common/Prefabs/HeroCards/BuffNotification"
                    : "Common/Prefabs/HeroCards/DebuffNotification";
                
                GameObject notification = ResourceManager.InstantiateRectTransformPrefab("GamePlay", prefabPath, damageTextController.gameObject, Vector2.zero);

                notification.GetComponent<DebuffNotification>().Setup(BuffText);
            }
        }
        
        public class EnergyChargeRequest : TextDisplayRequest
        {
            public int Energy;
            
            /// <summary>
            /// Writes into the first TMP_Text found in the prefab's children.
            /// </summary>
            public override void Process(DamageTextController damageTextController)
            {
                GameObject newTextObject = ResourceManager.InstantiateRectTransformPrefab("GamePlay", "Common/Prefabs/HeroCards/EnergyChargeText", damageTextController.gameObject, Vector2.zero);

                TMP_Text newTextText = newTextObject.GetComponentInChildren<TMP_Text>();
                // The custom format adds a sign: 5 becomes "+5" and -3 becomes "-3".
                newTextText.text = Energy.ToString("+#;-#");
            }
        }
        
        public class CantMoveRequest : TextDisplayRequest
        {
            public override void Process(DamageTextController damageTextController)
            {
                // Spawns the prefab as it is, with no text set and no transform reset.
                GameObject newTextObject = ResourceManager.InstantiateRectTransformPrefab("GamePlay", "Common/Prefabs/HeroCards/CantMoveText", damageTextController.gameObject, Vector2.zero);
            }
        }
        
        
        
    }
}
