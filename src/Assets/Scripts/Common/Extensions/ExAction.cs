/*
 * Invokes an action only when it is not null, so callers such as ApiClient's connect callbacks can
 * take optional handlers; each overload passes its arguments straight through.
 */
using System;

namespace Assets.Scripts.Common.Extensions
{
    /// <summary>
    /// Null-safe invocation of actions and events.
    /// </summary>
    public static class ExAction
    {
        public static void Raise(this Action action)
        {
            // A null action does nothing, while an exception thrown by the action reaches the
            // caller.
            if (action != null)
            {
                action();
            }
        }

        public static void Raise<T>(this Action<T> action, T arg)
        {
            if (action != null)
            {
                action(arg);
            }
        }

        public static void Raise<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action != null)
            {
                action(arg1, arg2);
            }
        }

        public static void Raise<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            if (action != null)
            {
                action(arg1, arg2, arg3);
            }
        }
    }
}
