using UnityEngine;

/// <summary>
/// Contains different versions of the game.
/// </summary>
namespace SellaRo.Assets.Scripts.Client.Common
{
    /// <summary>
    /// The version is read at runtime from a text resource, so Initialize must run before these
    /// properties are read. Until then they are 0.
    /// </summary>
    public static class ClientVersion
    {
        #region Constants

        public static int MajorVersion { get; private set; }

        /// <summary>
        /// The second big change of the game/patch version.
        /// </summary>
        public static int MinorVersion { get; private set; }


        /// <summary>
        /// The minor change of the game. Usually a build or testing or minor changes should bump this version.
        /// </summary>
        public static int BuildNumber { get; private set; }

        /// <summary>
        /// If this is true then the game is not officially released and does some special things.
        /// </summary>
        public const bool DevelopmentBuild = false;

        #endregion

        #region Initialization

        public static void Initialize()
        {
            var text = Resources.Load<TextAsset>("ClientVersion");
            // The resource must hold at least three lines of integers: major, minor, build. A
            // missing line throws IndexOutOfRange and a non-number throws FormatException. A
            // trailing '\r' is accepted, because int.Parse allows surrounding white space.
            var lines = text.text.Split('\n');
            MajorVersion = int.Parse(lines[0]);
            MinorVersion = int.Parse(lines[1]);
            BuildNumber = int.Parse(lines[2]);
        }

        #endregion
    }
}
