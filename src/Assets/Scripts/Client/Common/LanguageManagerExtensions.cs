using System;
using SmartLocalization;
using UnityEngine;

namespace Assets.Scripts.Client.Common
{
    public static class LanguageManagerExtensions
    {
        /// <summary>
        /// The text for the key with its {0}, {1}... placeholders filled from args. A key the
        /// language lacks gives the key itself, and a text that does not fit the args is shown as
        /// it is, so a wrong entry never stops the screen.
        /// </summary>
        public static string SafeFormat(this LanguageManager languageManager, string key, params object[] args)
        {
            string format = languageManager.GetTextValue(key);
            if (format == null)
            {
                return key;
            }

            try
            {
                return string.Format(format, args);
            }
            catch (FormatException e)
            {
                Debug.LogError(string.Format("The text for {0} does not fit its arguments: {1}", key, e.Message));
                return format;
            }
        }
    }
}
