/*
 * Key strings for stored settings and debug switches, shared by code that reads and writes them.
 * The stored key is each constant's value, not its name, and several values carry a Str prefix
 * their names lack. Changing a value changes the key used everywhere the constant is referenced.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common
{
    public class PlayerPreferences
    {
        public const string StrCurrentLanguage = "CurrentLanguage";

        public const string StrGamePlayCheat100XDamage = "GamePlayCheat100XDamage";
        public const string StrGamePlayFixed1Damage = "GamePlayFixed1Damage";
        public const string StrEnemyCheat100XDamage = "EnemyCheat100XDamage";
        public const string StrEnemyFixed1Damage = "StrEnemyFixed1Damage";

        public const string StrInGameDebugWindowEnable = "StrInGameDebugWindowEnable";
        public const string StrInGameDebugWindowShowLog = "StrStrInGameDebugWindowShowLog";

        public const string StrEnergyCharge100X = "StrEnergyCharge100X";

        public const string SfxOn = "SfxOn";
        public const string MusicOn = "MusicOn";

        public const string EditorFakeFBSession = "EditorFakeFBSession";

        public const string EditorFakeFBAccessToken = "EditorFakeFBAccessToken";
    }
}
