/*
 * Wraps iTween calls in a component added to the animated object, so each tween gets a handle that
 * can stop it and a plain C# completion callback. Every factory names its tween uniquely from a
 * static counter and stores that name and the callback on the new helper. It routes iTween's
 * oncomplete to OnCompleteHandler with a flag saying whether the tween loops. A non-looping helper
 * destroys itself on completion, and destroying a helper, through Stop or otherwise, stops its
 * named tween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Client.Common
{
    public class ITweenHelper : MonoBehaviour
    {
        /// <summary>
        /// Shared by all helpers and only ever incremented, so names stay unique within the
        /// process; the first name is ITweenHelper1.
        /// </summary>
        private static ulong NameSuffix = 0;

        /// <summary>
        /// Counts completions of this tween, and Pulse reads its parity to tell a half cycle from a
        /// full one.
        /// </summary>
        private int _finishCount = 0;

        private Action _onCompelte;
        private Action<float> _onUpdateFloat;

        private string _name;

        /// <summary>
        /// Set once the tween has been stopped, so OnDestroy does not stop it a second time after
        /// Stop.
        /// </summary>
        private bool _itweenStopped = false;

        /// <summary>
        /// isLoop comes from oncompleteparams. The count is raised before the callback runs, so the
        /// callback sees the completion it reports, and a looping helper stays attached and reports
        /// each cycle.
        /// </summary>
        private void OnCompleteHandler(bool isLoop)
        {
            this._finishCount++;

            if (_onCompelte != null)
            {
                _onCompelte();
            }

            if (!isLoop)
            {
                Destroy(this);
            }
        }

        private static string CreateName()
        {
            NameSuffix++;
            return "ITweenHelper" + NameSuffix;
        }

        /// <summary>
        /// Stopping by name leaves other tweens on the same object running.
        /// </summary>
        private void OnDestroy()
        {
            if (!_itweenStopped)
            {
                iTween.StopByName(gameObject, _name);

                _itweenStopped = true;
            }
        }

        public void Stop()
        {
            iTween.StopByName(gameObject, _name);
            _itweenStopped = true;
            Destroy(this);
        }

        private static List<object> CreateParams(string helperName, bool isLoop)
        {
            var paramList = new List<object>
            {
                helperName,
                isLoop
            };
            return paramList;
        }

        /// <summary>
        /// The path is followed over duration seconds. oncompleteparams is true for any loop type
        /// other than none, which keeps the helper alive after each completion, and delay is added
        /// only when positive.
        /// </summary>
        public static ITweenHelper MoveAlongPath(GameObject gameObject, Vector3[] path, 
            iTween.EaseType easeType, iTween.LoopType loopType, 
            float duration, Action onCompelte = null, float delay = 0)
        {
            var name = CreateName();
            var helper = gameObject.AddComponent<ITweenHelper>();

            var hash = new Hashtable();
            hash.Add("name", name);
            hash.Add("path", path);
            hash.Add("easetype", easeType);
            hash.Add("looptype", loopType);
            // The delegate casts its argument to bool, so the value given as oncompleteparams must
            // be a bool.
            hash.Add("oncomplete", (Action<System.Object>)(isLoop => helper.OnCompleteHandler((bool)isLoop)));
            hash.Add("oncompletetarget", gameObject);
            hash.Add("oncompleteparams", loopType != iTween.LoopType.none);
            hash.Add("time", duration);

            if (delay > 0)
            {
                hash.Add("delay", delay);
            }

            helper._onCompelte = onCompelte;
            helper._name = name;

            iTween.MoveTo(gameObject, hash);

            return helper;
        }

        /// <summary>
        /// Builds a two-point path from the object's current world position to the target and runs
        /// it once with no loop, so the helper removes itself when the move ends.
        /// </summary>
        public static ITweenHelper MoveTo(GameObject gameObject, Vector3 targetWorldPos, iTween.EaseType easeType, float duration, Action onComplete, float delay = 0)
        {
            var path = new Vector3[2];
            path[0] = gameObject.transform.position;
            path[1] = targetWorldPos;

            return MoveAlongPath(gameObject, path, easeType, iTween.LoopType.none, duration, onComplete, delay);
        }

        /// <summary>
        /// Scales by the given factors and back over duration seconds in total, since pingPong with
        /// time duration/2 makes each leg half of it. With duration 1 the counts 1 and 2 arrive at
        /// 0.5 s and 1 s. onComplete runs only on even counts, at 1 s, 2 s and so on.
        /// </summary>
        public static ITweenHelper Pulse(GameObject gameObject, float xScale, float yScale, float zScale, iTween.EaseType easeType, float duration, bool loop = false, Action onComplete = null)
        {
            var helper = gameObject.AddComponent<ITweenHelper>();

            helper._onCompelte = () =>
                                 {
                                     if (helper._finishCount % 2 == 0)
                                     {
                                         if (onComplete != null)
                                         {
                                             onComplete();
                                         }

                                         if (!loop)
                                         {
                                             // Stops only this tween and removes the helper.
                                             helper.Stop();
                                         }
                                     }
                                 };

            var name = CreateName();

            var hash = new Hashtable();
            hash.Add("name", name);
            hash.Add("x", xScale);
            hash.Add("y", yScale);
            hash.Add("z", zScale);
            hash.Add("easetype", easeType);
            hash.Add("time", duration/2);
            hash.Add("looptype", iTween.LoopType.pingPong);
            hash.Add("oncomplete", (Action<System.Object>)(isLoop => helper.OnCompleteHandler((bool)isLoop)));
            hash.Add("oncompletetarget", gameObject);
            // oncompleteparams is true, so OnCompleteHandler never destroys this helper after a
            // half cycle; when loop is false, the even-count callback above stops it instead.
            hash.Add("oncompleteparams", true);

            iTween.ScaleBy(gameObject, hash);

            helper._name = name;
            return helper;
        }

        /// <summary>
        /// Tweens a float from fromValue to toValue and hands each intermediate value to onUpdate;
        /// completion follows the same loop rule as MoveAlongPath.
        /// </summary>
        public static ITweenHelper ValueTo(GameObject gameObject, 
            float fromValue, float toValue, float duration, 
            iTween.LoopType loopType = iTween.LoopType.none, 
            iTween.EaseType easeType = iTween.EaseType.linear, 
            Action<float> onUpdate = null, 
            Action onComplete = null)
        {
            var name = CreateName();
            var helper = gameObject.AddComponent<ITweenHelper>();
            
            helper._onUpdateFloat = onUpdate;
            helper._onCompelte = onComplete;

            var hash = new Hashtable();
            hash.Add("name", name);
            hash.Add("from", fromValue);
            hash.Add("to", toValue);
            hash.Add("time", duration);
            hash.Add("easetype", easeType);
            hash.Add("looptype", loopType);
            hash.Add("onupdate", (Action<System.Object>)(value =>
                                             {
                                                 if (onUpdate != null)
                                                 {
                                                     onUpdate((float)value);
                                                 }
                                             }));
            hash.Add("onupdatetarget", gameObject);
            hash.Add("oncomplete", (Action<System.Object>)(isLoop => helper.OnCompleteHandler((bool)isLoop)));
            hash.Add("oncompletetarget", gameObject);
            hash.Add("oncompleteparams", loopType != iTween.LoopType.none);

            iTween.ValueTo(gameObject, hash);

            helper._name = name;
            return helper;
        }

        /// <summary>
        /// The shake always uses iTween's loop type, and isLoop only sets oncompleteparams. So with
        /// isLoop false the helper destroys itself after the first completion, and its OnDestroy
        /// then stops the shake.
        /// </summary>
        public static ITweenHelper ShakePosition(GameObject gameObject, 
            float xAmount, float yAmount, float zAmount, 
            float duration, 
            int interval,
            bool isLoop, 
            Action onComplete)
        {
            var name = CreateName();
            var helper = gameObject.AddComponent<ITweenHelper>();

            helper._onCompelte = onComplete;

            var hash = new Hashtable();
            hash.Add("name", name);
            hash.Add("x", xAmount);
            hash.Add("y", yAmount);
            hash.Add("z", zAmount);
            hash.Add("time", duration);
            hash.Add("looptype", iTween.LoopType.loop);
            hash.Add("oncomplete", (Action<System.Object>)(value => helper.OnCompleteHandler((bool)value)));
            hash.Add("oncompletetarget", gameObject);
            hash.Add("oncompleteparams", isLoop);
            hash.Add("interval", interval);

            iTween.ShakePosition(gameObject, hash);
            
            helper._name = name;
            return helper;
        }
    }
}
