/*
 * Shows a randomly chosen gameplay tip on the loading screen. Awake sets the text once, from a
 * static list shared by every instance, before the screen's first frame.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class LoadingScreen: MonoBehaviour
    {
        public TMP_Text TipsTextBox;

        private void Awake()
        {
            // The index comes from the project's own Random, with bounds 0 and Tips.Count. Adding
            // or removing tips changes the range without any other edit.
            TipsTextBox.text = Tips[global::Common.Assets.Scripts.Common.Random.Next(0, Tips.Count, false)];
        }

        /// <summary>
        /// Entries are display strings shown verbatim. Their order carries no meaning because one
        /// is picked at random.
        /// </summary>
        private static readonly List<string> Tips = new List<string> {
        "Try to match gems with the same gem type as your current hero. It can boost your attack power and recharge skills.",
        "Use elemental advantage wisely. An advantageous element can help you greatly during battle.",
        "Elemental advantages: Metal > Wood > Earth > Water > Fire > Metal",
        "Adjust your hero lineup for different situations. Sometimes changing hero combination can make a huge difference during battle.",
        "Your melee unit can't attack enemies in the back row when they are protected by their front row units.",
        "Remember to use hero skills, it can be a great help for your adventure.",
        "Don't panic if you lose a battle. You can level up your heroes and try again, victory will be yours!",
        "You can replay campaign levels to get more resources, and even brand new heroes.",
        "Each daily rift level can only be played once per day, but it will be a rewarding trip for you.",
        "Don't have enough Mythril to level up Hero skills? Try to win a level with 3 stars!",
        "You can revisit previous easier levels when your heroes are leveled up, and you are more likely to get 3 stars!",
        "Please submit your feedback in the settings screen, and we will reward you diamonds once it's confirmed."
        };
    }
}
