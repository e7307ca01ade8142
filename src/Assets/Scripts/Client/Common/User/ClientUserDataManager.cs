/*
 * Holds the player's UserData in one component that persists across scene loads, applies reward
 * lists to it and raises events so listeners can refresh. The first instance to wake becomes
 * Instance, and any later copy destroys its own GameObject. Code that edits UserData directly
 * calls the Fire methods afterwards so subscribed views update. Hero-card "new" flags live in
 * PlayerPrefs, keyed by occupation string, apart from UserData.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Client.Common.User
{
    public class ClientUserDataManager : MonoBehaviour
    {
        public UserData UserData;

        private void Awake()
        {
            if (Instance == null)
            {
                DontDestroyOnLoad(gameObject);
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public event Action UserInventoryDataRefreshed;
        public event Action UserHeroDataRefreshed;

        public static ClientUserDataManager Instance { get; private set; }

        public void FireUserInventoryDataRefreshedEvent()
        {
            if (UserInventoryDataRefreshed != null)
                UserInventoryDataRefreshed();
        }

        public void FireUserHeroDataRefreshedEvent()
        {
            if (UserHeroDataRefreshed != null)
                UserHeroDataRefreshed();
        }

        public void ObtainRewards(List<ClientRewardBase> rewards)
        {
            foreach (var r in rewards)
            {
                r.Reward(UserData);
            }
            // Both events fire once per call and only for a non-empty list, so an empty list
            // changes nothing and notifies no one.
            if (rewards.Count > 0)
            {
                FireUserInventoryDataRefreshedEvent();
                FireUserHeroDataRefreshedEvent();
            }
        }

        public void SetHeroCardNew(string heroOccupation, bool isNew)
        {
            PlayerPrefs.SetInt(heroOccupation, isNew ? 1 : 0);
            PlayerPrefs.Save();
        }

        public bool IsHeroCardNew(string heroOccupation)
        {
            // An absent key reads as not new, so a card counts as new only after SetHeroCardNew
            // stored 1 for it.
            return PlayerPrefs.HasKey(heroOccupation) && PlayerPrefs.GetInt(heroOccupation) == 1;
        }
    }
}
