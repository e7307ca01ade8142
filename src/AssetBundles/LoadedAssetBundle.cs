/*
 * A loaded bundle and its count of holders; the manager unloads it when the count reaches zero.
 */
using UnityEngine;


namespace AssetBundles
{
    public class LoadedAssetBundle
    {
        public UnityEngine.AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        public LoadedAssetBundle(UnityEngine.AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            m_ReferencedCount = 1;
        }
    }
}
