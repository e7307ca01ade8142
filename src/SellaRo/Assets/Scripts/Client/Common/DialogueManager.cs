/*
 * Shows VIDE dialogues on screen as a scene-persistent singleton built on DialogueManagerBase. For
 * each node it loads the speaker's portrait, sets the name and types the line word by word through
 * a pending action, and taps on TouchArea call NextStep to advance. The CanvasGroup starts hidden
 * and ignoring touches; starting and finishing a dialogue switch touches on and off and fire the
 * Animator's Fadein and Fadeout triggers. Static helpers turn a campaign race, level and dialogue
 * type into the dialogue name passed to BeginDialogue.
 */
using System;
using Common.Assets.Scripts.Common;
using Scripts.Client.Common;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace SellaRo.Assets.Scripts.Client.Common
{
    [RequireComponent(typeof(CanvasGroup))]
    public class DialogueManager : DialogueManagerBase
    {
        #region Fields

        public Image Portrait;
        public TMP_Text HeroNameText;
        public TMP_Text Contents;
        public Button TouchArea;

        public static DialogueManager Instance;

        /// <summary>
        /// Tag of the node whose portrait is loaded; it is reset to empty after each dialogue, so
        /// the next dialogue's first node loads one unless its tag is empty.
        /// </summary>
        private string _previousPortraitSpriteName = string.Empty;

        /// <summary>
        /// The running typewriter action; it is stopped before a new one starts, so two never write
        /// to Contents at once.
        /// </summary>
        private GamePlay.PendingActions.PendingAction _textAnimation;

        public enum DialogueType
        {
            BeforeBattle,
            AfterBattle,
            BeforeWave1,
            BeforeWave2,
            BeforeWave3
        }

        #endregion

        #region Unity callbacks

        /// <summary>
        /// A duplicate returns before any setup, so it never replaces Instance or touches the
        /// shared UI.
        /// </summary>
        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            // In case we forget
            GetComponent<VIDE_Assign>().Initialize();
            Instance = this;
            DontDestroyOnLoad(gameObject);

            Contents.text = string.Empty;
            HeroNameText.text = string.Empty;
            GetComponent<CanvasGroup>().alpha = 0;
            // With raycasts off, TouchArea cannot be clicked while no dialogue is shown.
            GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        private void Start()
        {
            // NextStep's end-of-dialogue flag is ignored; a tap mid-animation moves straight to
            // the next node, whose setup stops the running text.
            TouchArea.onClick.AddListener(() => { NextStep(); });
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Only waves 1 to 3 map to a type: for example, 2 gives BeforeWave2, while 0 or 4 throws.
        /// </summary>
        public static DialogueType GetDialogueTypeFromWaveIndex(int waveIndex)
        {
            switch (waveIndex)
            {
                case 1:
                    return DialogueType.BeforeWave1;
                case 2:
                    return DialogueType.BeforeWave2;
                case 3:
                    return DialogueType.BeforeWave3;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The race is formatted as its enum member name, so levelOrder 3 with BeforeWave2 gives
        /// Before_, then the race name, then _3_Wave2.
        /// </summary>
        public static string GetDialogueName(GlobalCommon.CampaignRace race, int levelOrder, DialogueType dialogueType)
        {
            switch (dialogueType)
            {
                case DialogueType.BeforeBattle:
                    return string.Format("Before_{0}_{1}", race, levelOrder);
                case DialogueType.AfterBattle:
                    return string.Format("After_{0}_{1}", race, levelOrder);
                case DialogueType.BeforeWave1:
                    return string.Format("Before_{0}_{1}_Wave1", race, levelOrder);
                case DialogueType.BeforeWave2:
                    return string.Format("Before_{0}_{1}_Wave2", race, levelOrder);
                case DialogueType.BeforeWave3:
                    return string.Format("Before_{0}_{1}_Wave3", race, levelOrder);
                default:
                    throw new ArgumentOutOfRangeException("dialogueType");
            }
        }

        #endregion

        #region DialogueManagerBase override

        protected override void DialogueStarted(string dialogueName)
        {
            base.DialogueStarted(dialogueName);
            Contents.text = string.Empty;
            HeroNameText.text = string.Empty;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
            GetComponent<Animator>().SetTrigger("Fadein");
        }

        protected override void ProceedToDialogueNode(VIDE_Data.NodeData nodeData)
        {
            base.ProceedToDialogueNode(nodeData);

            // The portrait reloads only when the tag changes. The sprite comes from extraData when
            // it is set, otherwise from the tag, but the check compares tags only, so later nodes
            // sharing a tag keep the first sprite.
            if (_previousPortraitSpriteName != nodeData.tag)
            {
                var spriteName = string.IsNullOrEmpty(nodeData.extraData)
                    ? nodeData.tag
                    : nodeData.extraData;
                Portrait.sprite =
                    ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", spriteName);
                _previousPortraitSpriteName = nodeData.tag;
            }

            if (_textAnimation != null)
            {
                _textAnimation.Stop(false);
            }
            // DialogueTextSpeed (25) is words per second. AnimateText waits 1/25 = 0.04 s after
            // each space or newline.
            _textAnimation =
                GamePlay.PendingActions.PendingAction.CreateNewWithGenericArg<TMP_Text, string, int>("Animate Text", AnimateText, null, Contents,
                    nodeData.npcComment[nodeData.npcCommentIndex], InterfaceConstants.DialogueTextSpeed);
            HeroNameText.text = nodeData.tag;
        }

        protected override void DialogueFinished()
        {
            base.DialogueFinished();

            if (_textAnimation != null)
            {
                _textAnimation.Stop(false);
            }

            // HeroNameText is left as it is here and gets cleared when the next dialogue starts.
            _previousPortraitSpriteName = string.Empty;
            Contents.text = string.Empty;
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            GetComponent<Animator>().SetTrigger("Fadeout");
        }

        #endregion

        /// <summary>
        /// Each character is appended and the whole string reassigned, but the wait comes only
        /// after a space or newline, so a whole word appears within one frame before the pause. At
        /// 10 words per second the pause is 0.1 s, and text with no spaces shows in a single frame.
        /// </summary>
        private IEnumerator AnimateText(TMP_Text textBox, string message, int wordPerSecond)
        {
            float delay = 1.0f / wordPerSecond;
            textBox.text = string.Empty;
            var shownText = new StringBuilder();

            foreach (char letter in message.ToCharArray())
            {
                shownText.Append(letter);
                textBox.text = shownText.ToString();
                if (letter == ' ' || letter == '\n')
                {
                    yield return new WaitForSeconds(delay);
                }
            }
        }
    }
}
