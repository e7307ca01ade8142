using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;


namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public abstract bool Update ();


		public abstract bool IsDone ();


		public abstract float Progress {
			get;
		}
		#region implemented abstract members of IEnumerator
		
		public object Current {
			get {
				return null;
			}
		}
		
		public bool MoveNext ()
		{
			return !IsDone ();
		}
		
		public void Reset ()
		{
		}
		#endregion
	}
	
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T> () where T : UnityEngine.Object;

		public abstract UnityEngine.Object GetAssetObject ();
    }

    public abstract class AssetBundleLoadAllAssetsOperation : AssetBundleLoadOperation
    {
        public abstract UnityEngine.Object[] GetAllAssets();
    }

    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        readonly UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation (UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        #region implemented abstract members of AssetBundleLoadAssetOperation

        public override T GetAsset<T> ()
        {
            return m_SimulatedObject as T;
        }

        public override UnityEngine.Object GetAssetObject() {
            return m_SimulatedObject;
        }

        #endregion

        #region implemented abstract members of AssetBundleLoadOperation

        public override bool Update ()
        {
            return false;
        }

        public override bool IsDone ()
        {
            return true;
        }

        public override float Progress {
            get {
                return 1f;
            }
        }

        #endregion
    }

    public class AssetBundleLoadAllAssetsOperationSimulation : AssetBundleLoadAllAssetsOperation
    {
        readonly UnityEngine.Object[] _simulatedObjects;

        public AssetBundleLoadAllAssetsOperationSimulation(UnityEngine.Object[] simulatedObjects)
        {
            _simulatedObjects = simulatedObjects;
        }

        #region implemented abstract members of AssetBundleLoadOperation

        public override bool Update()
        {
            return false;
        }

        public override bool IsDone ()
        {
            return true;
        }

        #endregion

        public override UnityEngine.Object[] GetAllAssets()
        {
            return _simulatedObjects;
        }

        public override float Progress {
            get {
                return 1f;
            }
        }
    }

    public class AssetBundleLoadAllAssetsOperationFull : AssetBundleLoadAllAssetsOperation
    {
        protected string AssetBundleName;
        protected string RelativePath;
        protected Common.Assets.Scripts.Common.Tuple<AssetBundleLoadError, string> DownloadingError;
        protected System.Type Type;

        protected List<AssetBundleRequest> Requests = new List<AssetBundleRequest>();

        public AssetBundleLoadAllAssetsOperationFull(string bundleName, string relativePath, System.Type type)
        {
            AssetBundleName = bundleName;
            RelativePath = relativePath;
            Type = type;
        }

        public override UnityEngine.Object[] GetAllAssets()
        {
            if (Requests.Count > 0)
            {
                if (Requests.All(r => r.isDone))
                {
                    if (string.IsNullOrEmpty(RelativePath))
                    {
                        return Requests[0].allAssets;
                    }
                    else
                    {
                        return Requests.Select(r => r.asset).ToArray();
                    }
                }
            }
            return null;
        }

        public override bool Update()
        {
            if (Requests.Count != 0)
            {
                return false;
            }
            LoadedAssetBundle ab = AssetBundleManager.GetLoadedAssetBundle(AssetBundleName, out DownloadingError);
            if (ab != null)
            {
                if (string.IsNullOrEmpty(RelativePath))
                {
                    Requests.Add(ab.m_AssetBundle.LoadAllAssetsAsync(Type));
                }
                else
                {
                    RelativePath = RelativePath.ToLower();
                    var scenePaths = ab.m_AssetBundle.GetAllAssetNames();
                    foreach(var path in scenePaths.Where(assetName => assetName.Contains((AssetBundleName + "/" + RelativePath).ToLower())))
                    {
                        Requests.Add(ab.m_AssetBundle.LoadAssetAsync(path, Type));
                    }
                }
                
                return false;
            }
            else
            {
                return true;
            }
        }

        public override bool IsDone ()
        {
            if (Requests.Count == 0)
            {
                if (DownloadingError != null) {
                    Debug.LogError(DownloadingError.Item2);
                    return true;
                }
            }

            return Requests.Count > 0 && Requests.All(r => r.isDone);
        }

        public override float Progress {
            get {
                if (Requests.Count == 0)
                {
                    return 1;
                }
                int requestCount = Requests.Count;
                int doneRequestCount = Requests.Count(r => r.isDone);
                return ((float) doneRequestCount) / requestCount;
            }
        }
    }


    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        bool _localManifest;


        public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type, bool localManifest)
            : base (bundleName, assetName, type)
        {
            _localManifest = localManifest;
        }


        public override bool Update ()
        {
            base.Update();

            if (m_Request != null && m_Request.isDone) {
                if (_localManifest) {
                    AssetBundleManager.LocalAssetBundleManifestObject = GetAsset<AssetBundleManifest> ();
                } else {
                    AssetBundleManager.RemoteAssetBundleManifestObject = GetAsset<AssetBundleManifest> ();
                }
                return false;
            }

            return true;
        }
    }

    public class AssetBundleLoadBundleOperationSimulation : AssetBundleLoadOperation
    {
        protected string AssetBundleName;


        public AssetBundleLoadBundleOperationSimulation (string bundleName)
        {
            AssetBundleName = bundleName;
        }

        #region AssetBundleLoadOperation implementation

        public override bool Update ()
        {
            return false;
        }


        public override bool IsDone ()
        {
            return true;
        }

        public override float Progress {
            get {
                return 1;
            }
        }

        #endregion
    }

    public class AssetBundleLoadBundleOperationFull : AssetBundleLoadOperation 
    {
        protected string AssetBundleName;
        protected Common.Assets.Scripts.Common.Tuple<AssetBundleLoadError, string> DownloadingError;
        protected bool BundleLoaded;
        protected Action<AssetBundleLoadError> ErrorHandler;
        
        public AssetBundleLoadBundleOperationFull(string bundleName, Action<AssetBundleLoadError> errorHandler)
        {
            AssetBundleName = bundleName;
            ErrorHandler = errorHandler;
        }

        #region AssetBundleLoadOperation implementation

        public override bool Update ()
        {
            if (BundleLoaded) {
                return false;
            }
            
            LoadedAssetBundle ab = AssetBundleManager.GetLoadedAssetBundle (AssetBundleName, out DownloadingError);

            if (DownloadingError != null)
            {
                BundleLoaded = true;
                Debug.LogError(DownloadingError.Item2);
                if (ErrorHandler != null) ErrorHandler(DownloadingError.Item1);
                return false;
            }
            
            if (ab != null) {
                BundleLoaded = true;
                return false;
            }

            return true;
        }


        public override bool IsDone ()
        {
            return BundleLoaded;
        }


        public override float Progress {
            get {
                if (BundleLoaded) {
                    return 1;
                }
                
                return AssetBundleManager.GetBundleProgress(AssetBundleName);
            }
        }
        #endregion
    }
}
