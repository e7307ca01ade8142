/*
 * Holds the active IFacebookManager; the platform managers assign themselves here in Awake.
 */
namespace SellaRo.Assets.Scripts.Client.FacebookUtils
{
    public static class MyFacebookManager
    {
        public static IFacebookManager Instance = null;
    }
}
