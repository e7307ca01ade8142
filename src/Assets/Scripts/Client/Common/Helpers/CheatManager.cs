/*
 * Keeps five debug toggles for damage and energy charge in one shared instance, loaded from
 * PlayerPrefs by Initialize and written back by Save. Instance stays null until Initialize runs,
 * so callers must initialize before reading the flags.
 */
using UnityEngine;

namespace Assets.Scripts.Client.Common.Helpers
{
    public class CheatManager
    {
        public static CheatManager Instance { get; private set; }

        public bool GamePlay100XDamage;
        public bool GamePlayFixed1Damage;

        public bool Enemy100XDamage;
        public bool EnemyFixed1Damage;

        public bool EnergyCharge100X;

        /// <summary>
        /// Only the first call creates the instance, and later calls keep the current flags. A
        /// stored nonzero integer reads as true, and a missing key falls back to 0, which reads as
        /// false.
        /// </summary>
        public static void Initialize()
        {
            if (Instance == null)
            {
                Instance = new CheatManager
                {
                    GamePlay100XDamage = (PlayerPrefs.GetInt("GamePlayCheat100XDamage", 0) != 0),
                    GamePlayFixed1Damage = (PlayerPrefs.GetInt("GamePlayFixed1Damage", 0) != 0),

                    Enemy100XDamage = (PlayerPrefs.GetInt("EnemyCheat100XDamage", 0) != 0),
                    EnemyFixed1Damage = (PlayerPrefs.GetInt("StrEnemyFixed1Damage", 0) != 0),

                    EnergyCharge100X = (PlayerPrefs.GetInt("StrEnergyCharge100X", 0) != 0),
                };
            }
        }

        /// <summary>
        /// Uses the same keys as Initialize, and PlayerPrefs.Save writes them to disk at once.
        /// </summary>
        public void Save()
        {
            PlayerPrefs.SetInt("GamePlayCheat100XDamage", this.GamePlay100XDamage ? 1 : 0);
            PlayerPrefs.SetInt("GamePlayFixed1Damage", this.GamePlayFixed1Damage ? 1 : 0);

            PlayerPrefs.SetInt("EnemyCheat100XDamage", this.Enemy100XDamage ? 1 : 0);
            PlayerPrefs.SetInt("StrEnemyFixed1Damage", this.EnemyFixed1Damage ? 1 : 0);

            PlayerPrefs.SetInt("StrEnergyCharge100X", this.EnergyCharge100X ? 1 : 0);

            PlayerPrefs.Save();
        }
    }
}
