/*
 * Declares the Win32 entry points from kernel32 and user32 that this library calls, along with the
 * constants and enums that go with them. They cover event objects, a thread's message queue,
 * window rectangles and position, and window long values. The methods are plain P/Invoke stubs:
 * each call goes straight to the native function, and the caller must release any handle it gets
 * back.
 */
namespace Dorlalix.P5.WinDefs
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Объявления функций Win32 (kernel32, user32)
    /// </summary>
    public static class Win
    {
        /// <summary>
        /// Sequential layout keeps the fields in the declared order Left, Top, Right, Bottom, which
        /// matches the native RECT that GetWindowRect fills through its ref parameter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            /// <summary>
            /// Derived from the edges, for example Left 10 and Right 110 give a width of 100.
            /// Nothing is checked, so if Right is less than Left the width comes out negative.
            /// </summary>
            public System.Drawing.Size Size
            {
                get { return new System.Drawing.Size(Right - Left, Bottom - Top); }
            }
        }

        /// <summary>
        /// CharSet.Unicode marshals lpName as UTF-16. The returned handle must later be passed to
        /// CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("kernel32.dll")]
        public static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

        [DllImport("kernel32.dll")]
        public static extern bool SetEvent(IntPtr hEvent);

        [DllImport("kernel32.dll")]
        public static extern bool ResetEvent(IntPtr hEvent);

        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        /// <summary>
        /// Uses WPF's System.Windows.Interop.MSG as the message structure, so no separate MSG type
        /// is declared here.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetMessage(out System.Windows.Interop.MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

        /// <summary>
        /// Passing PM_NOREMOVE as wRemoveMsg only inspects the queue and leaves the message in it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool PeekMessage(out System.Windows.Interop.MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);

        [DllImport("user32.dll")]
        public static extern bool TranslateMessage(ref System.Windows.Interop.MSG lpMsg);

        [DllImport("user32.dll")]
        public static extern IntPtr DispatchMessage(ref System.Windows.Interop.MSG lpMsg);

        /// <summary>
        /// idThread takes a thread id of the kind GetCurrentThreadId returns, so a message can be
        /// posted to that thread's queue.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool PostThreadMessage(uint idThread, uint Msg, UIntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// The values are 32-bit ints. nIndex takes values such as the GWL enum's EXSTYLE.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }

    /// <summary>
    /// Константы Win32
    /// </summary>
    public static class WinConst
    {
        /// <summary>
        /// Window style bits, meant to be combined with bitwise OR.
        /// </summary>
        public const uint WS_CHILD = 0x40000000;
        public const uint WS_VISIBLE = 0x10000000;
        public const uint WS_CLIPCHILDREN = 0x02000000;

        public const uint PM_NOREMOVE = 0x0000;

        /// <summary>
        /// SetWindowPos flags, combined with OR into its uFlags argument.
        /// </summary>
        public const uint SWP_NOZORDER = 0x0004;
        public const uint SWP_NOACTIVATE = 0x0010;
        public const uint SWP_NOCOPYBITS = 0x0100;
        public const uint SWP_NOOWNERZORDER = 0x0200;

        /// <summary>
        /// A window answers WM_GETDLGCODE with an OR of DLGC values.
        /// </summary>
        public const int WM_GETDLGCODE = 0x0087;
        public const int DLGC_WANTALLKEYS = 0x0004;
        public const int DLGC_WANTCHARS = 0x0080;
    }

    /// <summary>
    /// Сообщения окна Win32
    /// </summary>
    public enum WinMsg
    {
        /// <summary>
        /// The enum values are ints, so they must be cast to uint before being passed to the
        /// message functions.
        /// </summary>
        WM_SETFOCUS = 0x0007,
        WM_KILLFOCUS = 0x0008,
        WM_MOUSEWHEEL = 0x020A
    }

    /// <summary>
    /// Индексы GetWindowLong / SetWindowLong
    /// </summary>
    public enum GWL
    {
        EXSTYLE = -20
    }
}
