using System;
using Assets.Scripts.Client.Common;
using System.Diagnostics;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public static class Debug
    {
        #region Debug proxy

        [Conditional("LOG_ENABLED")]
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        [Conditional("LOG_ENABLED")]
        public static void LogWarning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        [Conditional("LOG_ENABLED")]
        public static void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        [Conditional("LOG_ENABLED")]
        public static void LogErrorFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogErrorFormat(format, args);
        }

        [Conditional("LOG_ENABLED")]
        public static void LogException(Exception exception)
        {
            UnityEngine.Debug.LogException(exception);
        }

        public static void Assert(bool condition)
        {
#if ASSERT_ENABLED
            if (!condition)
                throw new AssertionException("n/a", string.Empty);
#endif
        }

        public static void Assert(bool condition, string message)
        {
#if ASSERT_ENABLED
            if (!condition)
                throw new AssertionException(message, string.Empty);
#endif
        }

        #endregion
    }
}
