/*
 * Wrappers that run a delegate on the control's UI thread through Control.Invoke, blocking until
 * it finishes.
 */
using System.Windows.Forms;
using System;

namespace Stalker_Mod_Manager
{
    static class ControlEx
    {
        public static T Invoke<T>(this Control c, Func<T> f)
        {
            // The lambda sets result on the UI thread, and Invoke waits, so result is set before
            // it is returned.
            T result = default(T);
            c.Invoke(new MethodInvoker(() => { result = f(); }));
            return result;
        }

        public static void Invoke(this Control c, Action f)
        {
            c.Invoke(new MethodInvoker(() => f()));
        }
    }
}
