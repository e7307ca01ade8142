/*
 * Keeps a single UserData in a binary file under Unity's persistent data path, with no server
 * involved. Load deserializes the file when it exists. When it does not, Load builds a starter
 * user, writes it with Save and returns it, so the first Load also creates the file. Save and
 * Delete work on the same path, which GetUserDataFilePath builds afresh on every call.
 */
using System;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;
using System.IO;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Scripts.Client.GamePlay.Hero;

namespace Assets.Scripts.Client.Common
{
    public class OfflineUserDataAdapter
    {
        private const string UserDataFileName = "UserData.bytes";

        public static UserData Load()
        {
            if (File.Exists(GetUserDataFilePath()))
            {
                try
                {
                    // The using block disposes the stream even when Deserialize throws partway
                    // through the file.
                    using (var file = File.OpenRead(GetUserDataFilePath()))
                    {
                        var userData = new UserData();
                        userData.Deserialize(new BinaryReader(file));
                        file.Close();
                        return userData;
                    }
                }
                catch(Exception e)
                {
                    Debug.LogError("Load User Data Failed! " + GetUserDataFilePath());
                    Debug.LogError(e.Message);
                    Debug.LogError(e.StackTrace);
                    throw new UnityException("Load User Data Failed!");
                }
            }

            // Reached only when no file exists; a file that exists but fails to load never falls
            // through to here.
            var newUser = CreateNewUser();
            Save(newUser);
            return newUser;
        }

        private static UserData CreateNewUser()
        {
            // A new user starts the campaign at Area1, level order 1.
            var newUser = new UserData()
            {
                Campaign = new UserCampaignData
                {
                    Race = CampaignRace.Area1,
                    LevelOrder = 1,
                }
            };

		    // Seventeen heroes are generated, all with first argument 1: two with (true, false),
		    // two with (false, true) and thirteen with (false, false).
		    newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, true, false)));
            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, true, false)));
			newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, true)));
            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, true)));
            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, false)));
            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, false)));

            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, false)));
            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, false)));
            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, false)));
            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, false)));
            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, false)));

            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, false)));
            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, false)));
		    newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, false)));
            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, false)));
            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, false)));
            newUser.AddHero(new UserHeroData(HeroFactory.Instance.GenerateRandomDropHero(1, false, false)));

            return newUser;
        }

        public static void Save(UserData userData)
        {
            // OpenWrite creates the file if it is missing and positions the stream at its start;
            // closing the stream writes out the serialized bytes.
            var file = File.OpenWrite(GetUserDataFilePath());
            var writer = new BinaryWriter(file);
            userData.Serialize(writer);
            file.Close();
        }

        public static void Delete()
        {
            // File.Delete does not throw when the file is already gone; the next Load then creates
            // and saves a fresh starter user.
            File.Delete(GetUserDataFilePath());
        }

        private static string GetUserDataFilePath()
        {
            // Joins the paths with '/'; the warning is logged on every call, up to three times per
            // Load.
            var result = string.Format("{0}/{1}", Application.persistentDataPath, UserDataFileName);
            Debug.LogWarning("UserDataFilePath is " + result);
            return result;
        }
    }
}
