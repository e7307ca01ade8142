/*
 * Base for behaviour that lives beside a Screen component. OnAfterFadein and OnAfterFadeout are
 * the targets of Screen's SendMessage calls, and subclasses override them. SetSortingLayerName
 * pushes a camera, a sorting layer and PlaneDistance to every canvas, particle renderer and black
 * overlay under the screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Client.UI.BasicControls
{
    [RequireComponent(typeof(Screen))]
    public class ScreenLogic : MonoBehaviour
    {
        [HideInInspector]
        public Screen Screen;
        
        void Awake()
        {
            Screen = GetComponent<Screen>();
        }

        protected virtual void OnAfterFadein()
        {
        }

        protected virtual void OnAfterFadeout()
        {
        }

        public virtual float PlaneDistance
        {
            get
            {
                // The plane distance given to canvases by SetSortingLayerName; subclasses override
                // it to change the depth.
                return 999;
            }
        }

        public static T GetParentScreenLogic<T>(GameObject go) where T : ScreenLogic
        {
            // The search starts at the parent, so a T on go itself is not returned.
            for (Transform tr = go.transform.parent; tr != null; tr = tr.parent)
            {
                if (tr.GetComponent<T>() != null)
                {
                    return tr.GetComponent<T>();
                }
            }
			
            return null;
        }
		
        public class AssetBundleAttribute : System.Attribute
        {
            public string Name;
            public AssetBundleAttribute(string name)
            {
                Name = name;
            }
        }
		
        public void SetSortingLayerName(string sortingLayerName, Camera theCamera)
        {
            // GetComponentsInChildren includes this object but, by default, skips inactive
            // children.
            foreach (Canvas c in GetComponentsInChildren<Canvas>())
            {
                c.worldCamera = theCamera;
                c.sortingLayerName = sortingLayerName;
                c.planeDistance = PlaneDistance;
            }

            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                // Each particle system's GameObject must have a Renderer, or this line fails.
                ps.gameObject.GetComponent<Renderer>().sortingLayerName = sortingLayerName;
            }
            
            if (Screen.BlackOverlay != null)
			{
                Screen.BlackOverlay.GetComponent<Canvas>().planeDistance = PlaneDistance;
			}
        }
    }
}
