using System.Collections.Generic;
using PortraitEntry = Common.Assets.Scripts.Common.Tuple<string, string>;
using MonsterPortraitEntry = Common.Assets.Scripts.Common.Tuple<Common.Assets.Scripts.Common.GlobalCommon.CampaignRace, string>;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// The portraits a player can pick, by portrait id: hero portraits unlock with a hero of that
    /// occupation, monster portraits once the campaign reaches their area. Portrait names are
    /// sprite names in the HeroesAndMonsters bundle. Ids are stored in UserData.PortraitId, so an
    /// id must never change its portrait.
    /// </summary>
    public static class UserPortraitCommon
    {
        /// <summary>
        /// Id to (hero occupation name, portrait name). Id 0, what a new user has, is Odin.
        /// </summary>
        public static readonly Dictionary<int, PortraitEntry> UserHeroPortraitMap = new Dictionary<int, PortraitEntry>
        {
            { 0, new PortraitEntry("Player Hero Odin", "Odin") },
            { 1, new PortraitEntry("Player Hero Isabel", "Isabel") },
            { 2, new PortraitEntry("Player Hero Yi", "Yi") },
            { 3, new PortraitEntry("Player Hero Nicole", "Nicole") },
            { 4, new PortraitEntry("Player Hero HW2GO Robot", "HW2GO Robot") },
        };

        /// <summary>
        /// Id to (campaign area that unlocks it, portrait name); ids start at 100 so they never
        /// meet the hero ids. The project holds no monster data yet, so no monster portrait is
        /// listed.
        /// </summary>
        public static readonly Dictionary<int, MonsterPortraitEntry> MonsterPortraitMap = new Dictionary<int, MonsterPortraitEntry>();

        /// <summary>
        /// The portrait name of an id, or defaultPortraitName for an id in neither map.
        /// </summary>
        public static string GetUserPortraitName(int portraitId, string defaultPortraitName = "Odin")
        {
            PortraitEntry heroPortrait;
            if (UserHeroPortraitMap.TryGetValue(portraitId, out heroPortrait))
            {
                return heroPortrait.Item2;
            }
            MonsterPortraitEntry monsterPortrait;
            if (MonsterPortraitMap.TryGetValue(portraitId, out monsterPortrait))
            {
                return monsterPortrait.Item2;
            }
            return defaultPortraitName;
        }
    }
}
