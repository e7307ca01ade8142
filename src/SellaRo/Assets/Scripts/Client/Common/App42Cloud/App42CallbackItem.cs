/*
 * Adapts App42 SDK callbacks into a completion state that callers can read through Finished and
 * Success. The base class runs a subclass handler, then sets both flags, unless ForceQuit was
 * called first. After ForceQuit, a later callback skips the handler and reports failure. The
 * generic subclass forwards responses and exceptions to optional delegates.
 */
using com.shephertz.app42.paas.sdk.csharp;
using System;

namespace SellaRo.Assets.Scripts.Client.Common.App42Cloud
{
    public abstract class App42CallbackItemBase : IMyApp42Callback, App42CallBack
    {
        bool _forceQuit = false;

        public bool Finished { get; set; }
        public bool Success { get; set; }

        public void ForceQuit()
        {
            _forceQuit = true;
        }

        /// <summary>
        /// The flags are set only after the handler returns, so a throwing handler leaves Finished
        /// false.
        /// </summary>
        public void OnSuccess(object response) 
        {
            if (_forceQuit)
            {
                Finished = true;
                Success = false;

                return;
            }

            SuccessHandler(response);

            Finished = true;
            Success = true; 
        }

        public void OnException(Exception ex) 
        { 
            if (_forceQuit)
            {
                Finished = true;
                Success = false;

                return;
            }

            ExceptionHandler(ex);

            Finished = true;
            Success = false; 
        }

        protected abstract void SuccessHandler(object response);

        protected abstract void ExceptionHandler(Exception ex);
    }

    public class App42CallbackItem<T> : App42CallbackItemBase
    {
        public Action<T> SuccessEventHandler;
        public Action<Exception> ExceptionEventHandler;

        protected override void SuccessHandler(object response)
        {
            // The cast throws InvalidCastException if the response is not a T.
            if (SuccessEventHandler != null)
                SuccessEventHandler((T)response);
        }

        protected override void ExceptionHandler(Exception ex)
        {
            if (ExceptionEventHandler != null)
                ExceptionEventHandler(ex);
        }
    }
}
