using System;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Made right before a common dialog is shown and disposed right after: a CBT hook on this
    /// thread moves the dialog to the profile's start position when it is activated.
    /// </summary>
    internal sealed class DialogPosition : IDisposable
    {
        private const int WH_CBT = 5;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOACTIVATE = 0x0010;

        private readonly NativeMethods.HookProc m_hookProc;
        private readonly int m_x;
        private readonly int m_y;
        private IntPtr m_hook;

        public DialogPosition()
        {
            WindowsFunction.GetFormStartPosition(out m_x, out m_y);
            // The delegate is kept in a field so it lives as long as the hook.
            m_hookProc = CbtHook;
#pragma warning disable 618 // the hook needs the native thread id
            m_hook = NativeMethods.SetWindowsHookEx(WH_CBT, m_hookProc, IntPtr.Zero, AppDomain.GetCurrentThreadId());
#pragma warning restore 618
        }

        public void Dispose()
        {
            Unhook();
        }

        private IntPtr CbtHook(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code == (int)CbtHookAction.HCBT_ACTIVATE)
            {
                // wParam is the window being activated: the dialog.
                NativeMethods.SetWindowPos(wParam, IntPtr.Zero, m_x, m_y, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
                IntPtr hook = m_hook;
                Unhook();
                return NativeMethods.CallNextHookEx(hook, code, wParam, lParam);
            }
            return NativeMethods.CallNextHookEx(m_hook, code, wParam, lParam);
        }

        private void Unhook()
        {
            if (m_hook != IntPtr.Zero)
            {
                NativeMethods.UnhookWindowsHookEx(m_hook);
                m_hook = IntPtr.Zero;
            }
        }
    }
}
