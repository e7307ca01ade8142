/*
 * Provides coroutine-driven actions, each on its own GameObject under one shared root that
 * survives scene loads. A factory builds the GameObject, adds the component, and sets the name,
 * performer, arguments, finish callback and empty dependency lists; Unity's Start then calls
 * Begin, which launches StartPerform. StartPerform polls until every action in WaitingFor has
 * removed itself, runs Perform if set or else the virtual DoThings, raises OnFinished, unblocks
 * the actions in WaitedBy and destroys the GameObject. Stop ends an action early through the same
 * unblocking and destruction, and OnDestroy makes sure a set OnFinished still fires once in that
 * case.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    /// <summary>
    /// A pending action is a action need to be done in future.
    /// Every pending action receives a delegate when initializing, when its action is finished,
    /// the action will invoke that delegate as a callback.
    /// </summary>
    public class PendingAction : MonoBehaviour
    {
        /// <summary>
        /// Five-argument delegate shape taken as performMethod by the five-argument
        /// CreateNewWithGenericArg overload.
        /// </summary>
        public delegate TResult Func<in T1, in T2, in T3, in T4, in T5, out TResult>(T1 arg1, T2 arg2, T3 arg3,
            T4 arg4, T5 arg5);

        /// <summary>
        /// Attach to a empty GameObject that hold all pending action GameObjects.
        /// </summary>
        protected static GameObject Manager;
        /// <summary>
        /// Factories assign this directly, replacing any handler, while later subscribers add with
        /// +=. It is raised once, either at the end of StartPerform or from OnDestroy.
        /// </summary>
        public event Action<PendingAction> OnFinished;

        /// <summary>
        /// The initial method that defines what this action should do,
        /// if this is not null, DoThings will not be called.
        /// </summary>
        public Func<IEnumerator> Perform;
        /// <summary>
        /// Actions that must finish or be stopped before this one starts. Those actions remove
        /// their own entries, and StartPerform proceeds only when the list is empty.
        /// </summary>
        public List<PendingAction> WaitingFor;
        /// <summary>
        /// Reverse edges of WaitingFor: the actions to unblock when this one finishes or stops.
        /// </summary>
        public List<PendingAction> WaitedBy;
        /// <summary>
        /// True if this action has started being executed
        /// </summary>
        public bool Started;
        public string Name;
        public object Arg1;
        public object Arg2;
        public object Arg3;
        public object Arg4;
        public object Arg5;
        /// <summary>
        /// Handle of the StartPerform coroutine; being non-null is what stops Begin from starting a
        /// second run.
        /// </summary>
        private Coroutine _coroutine;
        /// <summary>
        /// Set just before OnFinished is raised at normal completion so that OnDestroy does not
        /// raise it again.
        /// </summary>
        private bool _onFinishedCalled;

        public Coroutine Coroutine
        {
            get
            {
                // Reading this property starts the action if it has not started, so yield return
                // action.Coroutine both launches the action and waits for it.
                return Begin();
            }
        }

        /// <summary>
        /// Static method used to create pending actions
        /// </summary>
        public static PendingAction CreateNew(string name, Func<IEnumerator> performMethod, Action<PendingAction> onFinished = null)
        {
            // Unity's overloaded null check also recreates the root if it was destroyed; every
            // factory repeats this lazy setup.
            if (Manager == null)
            {
                Manager = new GameObject("PendingActions");
                // The root persists across scene loads, and so do the action GameObjects parented
                // under it.
                DontDestroyOnLoad(Manager);
            }
            var actionGameObject = new GameObject(name);
            actionGameObject.transform.SetParent(Manager.transform);
            // AddComponent does not run Start, so fields set here, and by the caller after return,
            // are in place before the action begins.
            var newAction = actionGameObject.AddComponent<PendingAction>();
            newAction.Name = name;

            // With a performer supplied, DoThings is ignored; a null performer falls back to
            // DoThings, which in this base class ends at once.
            newAction.Perform = performMethod;

            newAction.OnFinished = onFinished;
            newAction.WaitingFor = new List<PendingAction>();
            newAction.WaitedBy = new List<PendingAction>();

            return newAction;
        }

        public static PendingAction CreateNewWithArgs(string name, Func<object, IEnumerator> performMethod,
            Action<PendingAction> onFinished, object args)
        {
            if (Manager == null)
            {
                Manager = new GameObject("PendingActions");
                DontDestroyOnLoad(Manager);
            }

            var actionGameObject = new GameObject(name);
            actionGameObject.transform.SetParent(Manager.transform);
            var newAction = actionGameObject.AddComponent<PendingAction>();
            newAction.Name = name;

            // The lambda reads Arg1 when the action runs, not when it is built, so the assignment
            // on the line below, or any later one before start, decides the argument.
            newAction.Perform = () => performMethod(newAction.Arg1);

            newAction.Arg1 = args;

            newAction.OnFinished = onFinished;
            newAction.WaitingFor = new List<PendingAction>();
            newAction.WaitedBy = new List<PendingAction>();

            return newAction;
        }

        public static PendingAction CreateNewWithGenericArg<T>(string name, Func<T, IEnumerator> performMethod,
            Action<PendingAction> onFinished, T arg)
        {
            if (Manager == null)
            {
                Manager = new GameObject("PendingActions");
                DontDestroyOnLoad(Manager);
            }

            var actionGameObject = new GameObject(name);
            actionGameObject.transform.SetParent(Manager.transform);
            var newAction = actionGameObject.AddComponent<PendingAction>();
            newAction.Name = name;

            // The value is stored as object in Arg1 and cast back to T only when Perform runs, so
            // replacing Arg1 with a value of another type before then makes the cast throw.
            newAction.Perform = () => performMethod((T) newAction.Arg1);

            newAction.Arg1 = arg;

            newAction.OnFinished = onFinished;
            newAction.WaitingFor = new List<PendingAction>();
            newAction.WaitedBy = new List<PendingAction>();

            return newAction;
        }

        public static PendingAction CreateNewWithGenericArg<T1, T2>(string name, Func<T1, T2, IEnumerator> performMethod,
            Action<PendingAction> onFinished, T1 arg1, T2 arg2)
        {
            if (Manager == null)
            {
                Manager = new GameObject("PendingActions");
                DontDestroyOnLoad(Manager);
            }

            var actionGameObject = new GameObject(name);
            actionGameObject.transform.SetParent(Manager.transform);
            var newAction = actionGameObject.AddComponent<PendingAction>();
            newAction.Name = name;

            // Same late binding as the one-argument form: Arg1 and Arg2 are read and cast when
            // Perform runs.
            newAction.Perform = () => performMethod((T1) newAction.Arg1, (T2) newAction.Arg2);

            newAction.Arg1 = arg1;
            newAction.Arg2 = arg2;

            newAction.OnFinished = onFinished;
            newAction.WaitingFor = new List<PendingAction>();
            newAction.WaitedBy = new List<PendingAction>();

            return newAction;
        }

        public static PendingAction CreateNewWithGenericArg<T1, T2, T3>(string name,
            Func<T1, T2, T3, IEnumerator> performMethod, Action<PendingAction> onFinished, T1 arg1, T2 arg2, T3 arg3)
        {
            if (Manager == null)
            {
                Manager = new GameObject("PendingActions");
                DontDestroyOnLoad(Manager);
            }

            var actionGameObject = new GameObject(name);
            actionGameObject.transform.SetParent(Manager.transform);
            var newAction = actionGameObject.AddComponent<PendingAction>();
            newAction.Name = name;

            newAction.Perform = () => performMethod((T1) newAction.Arg1, (T2) newAction.Arg2, (T3) newAction.Arg3);

            newAction.Arg1 = arg1;
            newAction.Arg2 = arg2;
            newAction.Arg3 = arg3;

            newAction.OnFinished = onFinished;
            newAction.WaitingFor = new List<PendingAction>();
            newAction.WaitedBy = new List<PendingAction>();

            return newAction;
        }

        public static PendingAction CreateNewWithGenericArg<T1, T2, T3, T4>(string name,
            Func<T1, T2, T3, T4, IEnumerator> performMethod, Action<PendingAction> onFinished, T1 arg1, T2 arg2,
            T3 arg3, T4 arg4)
        {
            if (Manager == null)
            {
                Manager = new GameObject("PendingActions");
                DontDestroyOnLoad(Manager);
            }

            var actionGameObject = new GameObject(name);
            actionGameObject.transform.SetParent(Manager.transform);
            var newAction = actionGameObject.AddComponent<PendingAction>();
            newAction.Name = name;

            newAction.Perform = () =>
                performMethod((T1) newAction.Arg1, (T2) newAction.Arg2, (T3) newAction.Arg3, (T4) newAction.Arg4);

            newAction.Arg1 = arg1;
            newAction.Arg2 = arg2;
            newAction.Arg3 = arg3;
            newAction.Arg4 = arg4;

            newAction.OnFinished = onFinished;
            newAction.WaitingFor = new List<PendingAction>();
            newAction.WaitedBy = new List<PendingAction>();

            return newAction;
        }

        public static PendingAction CreateNewWithGenericArg<T1, T2, T3, T4, T5>(string name,
            Func<T1, T2, T3, T4, T5, IEnumerator> performMethod, Action<PendingAction> onFinished, T1 arg1, T2 arg2,
            T3 arg3, T4 arg4, T5 arg5)
        {
            if (Manager == null)
            {
                Manager = new GameObject("PendingActions");
                DontDestroyOnLoad(Manager);
            }

            var actionGameObject = new GameObject(name);
            actionGameObject.transform.SetParent(Manager.transform);
            var newAction = actionGameObject.AddComponent<PendingAction>();
            newAction.Name = name;

            newAction.Perform = () =>
                performMethod((T1) newAction.Arg1, (T2) newAction.Arg2, (T3) newAction.Arg3, (T4) newAction.Arg4,
                    (T5) newAction.Arg5);

            newAction.Arg1 = arg1;
            newAction.Arg2 = arg2;
            newAction.Arg3 = arg3;
            newAction.Arg4 = arg4;
            newAction.Arg5 = arg5;

            newAction.OnFinished = onFinished;
            newAction.WaitingFor = new List<PendingAction>();
            newAction.WaitedBy = new List<PendingAction>();

            return newAction;
        }
        
        /// <summary>
        /// Used for subclasses: Perform stays null, so the subclass's DoThings override runs, and
        /// the caller sets any subclass fields after this returns.
        /// </summary>
        public static T CreateNew<T>(string name, Action<PendingAction> onFinished = null) where T : PendingAction
        {
            if (Manager == null)
            {
                Manager = new GameObject("PendingActions");
                DontDestroyOnLoad(Manager);
            }
            var actionGameObject = new GameObject(name);
            actionGameObject.transform.SetParent(Manager.transform);
            var newObject = actionGameObject.AddComponent<T>();
            newObject.Name = name;
            newObject.OnFinished = onFinished;
            newObject.WaitingFor = new List<PendingAction>();
            newObject.WaitedBy = new List<PendingAction>();
            return newObject;
        }

        /// <summary>
        /// A empty pending action with just a name
        /// </summary>
        /// <param name="onFinished"></param>
        /// <returns></returns>
        public static PendingAction CreateEmpty(Action<PendingAction> onFinished = null)
        {
            // With no performer and no override it finishes as soon as its dependencies do, so
            // with WaitFor it serves as a join point whose OnFinished fires after all of them.
            return CreateNew("Empty Pending Action", null, onFinished);
        }

        /// <summary>
        /// Ends this action without finishing its work. It optionally stops its dependencies first,
        /// then unblocks dependents, halts the coroutine and destroys the GameObject, which makes
        /// OnDestroy raise OnFinished.
        /// </summary>
        public void Stop(bool stopWaitingActions = false)
        {
            
            if (stopWaitingActions)
            {
                // Iterates a copy because each dependency's Stop removes it from this list through
                // its own WaitedBy loop.
                foreach (var action in new List<PendingAction>(WaitingFor))
                {
                    action.Stop(true);
                }
            }
            
            if (WaitedBy != null)
            {
                // Dependents are unblocked, not stopped: once this action is gone from their
                // WaitingFor lists, they may start their own work.
                foreach (var waitedByAction in WaitedBy)
                {
                    waitedByAction.WaitingFor.Remove(this);
                }
            }
            
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
            
            // Destroy takes effect at the end of the frame; OnDestroy then raises OnFinished if
            // StartPerform had not already done so.
            Destroy(gameObject);
        }

        /// <summary>
        /// Let another action depends on this action
        /// </summary>
        /// <param name="action"></param>
        public void WaitFor(PendingAction action)
        {
            // A action can not wait for itself
            if (action == this)
            {
                return;
            }

            // If this action is started, it can not depend on new action
            if (Started)
            {
                return;
            }

            // Can not depend on same action
            if (WaitingFor != null && WaitingFor.Contains(action))
            {
                return;
            }

            if (WaitingFor == null)
            {
                WaitingFor = new List<PendingAction>();
            }

            // Both edges are recorded. For A.WaitFor(B), A.WaitingFor becomes [B] and B.WaitedBy
            // becomes [A]; A polls until B finishes and removes itself from A's list.
            WaitingFor.Add(action);
            action.WaitedBy.Add(this);
        }

        /// <summary>
        /// Default work for subclasses to override; the base version ends immediately.
        /// </summary>
        protected virtual IEnumerator DoThings()
        {
            yield break;
        }

        /// <summary>
        /// Unity calls this once before the component's first Update; it launches every action that
        /// was not already started through Begin or Coroutine.
        /// </summary>
        private void Start()
        {
            _onFinishedCalled = false;
            Begin();
        }

        private void OnDestroy()
        {
            // If destory is called while OnFinished is not called,
            // Invoke OnFinished
            if (OnFinished != null && !_onFinishedCalled)
            {
                OnFinished(this);
            }
        }

        /// <summary>
        /// Idempotent: the first call starts StartPerform, and later calls, including the one from
        /// Start, return the same handle.
        /// </summary>
        public Coroutine Begin()
        {
            if (_coroutine == null)
            {
                _coroutine = StartCoroutine(StartPerform());
            }
            return _coroutine;
        }

        private IEnumerator StartPerform()
        {
            // Wait until all actions this action is waiting is done
            while (WaitingFor.Count != 0)
            {
                // There is no timeout; a dependency that never finishes or stops leaves this
                // action waiting.
                yield return null;
            }

            // Set only after dependencies clear, so WaitFor still accepts new ones while the
            // action is waiting.
            Started = true;
            // If there is a init behavior method not null, run it.     
            if (Perform != null)
            {
                // Yielding the nested coroutine makes this method resume only after the work has
                // completed.
                yield return StartCoroutine(Perform());
            }
            // Otherwise, run this action's defalut behavior
            else
            {
                yield return StartCoroutine(DoThings());
            }

            if (OnFinished != null)
            {
                // The flag is set before the call so that OnDestroy, triggered by the Destroy
                // below, does not raise OnFinished a second time.
                _onFinishedCalled = true;
                OnFinished(this);
            }

            if (WaitedBy != null)
            {
                // OnFinished runs before dependents are unblocked, so its handlers see the
                // dependents still waiting.
                foreach (PendingAction waitedByAction in WaitedBy)
                {
                    waitedByAction.WaitingFor.Remove(this);
                }
            }
            
            Destroy(gameObject);
        }
        
    }
}
