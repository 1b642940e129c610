/*
 * Hosts a WPF UIElement as a child Win32 window of a native parent by wrapping it in an
 * HwndSource. A message hook on that window turns focus messages into internal events and can
 * swallow mouse wheel messages. An optional second hook makes the window ask its parent for all
 * keys, including Tab. Size and MoveWindow read and set the window's bounds directly through Win32
 * calls rather than through WPF layout.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Forms.Integration;

using Dorlalix.P5.WinDefs;

namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Контроллер WPF/WinForms образа.
    /// </summary>
    public sealed class WpfHost: IDisposable
    {
        #region delegates
        internal delegate void OnKillFocusDelegate(IntPtr NewHandle);
        /// <summary>
        /// The accessors are synchronized, so adding and removing handlers lock on this instance.
        /// Handlers are combined into onKillFocus, which starts as an empty delegate, so HookProc
        /// can call it without a null check.
        /// </summary>
        internal event OnKillFocusDelegate OnKillFocus
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                onKillFocus += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                onKillFocus -= value;
            }
        }
        /// <summary>
        /// For WM_SETFOCUS the handle passed to subscribers is the window that lost focus; for
        /// WM_KILLFOCUS it is the window gaining focus, which may be IntPtr.Zero.
        /// </summary>
        internal delegate void OnSetFocusDelegate(IntPtr OldHandle);
        internal event OnSetFocusDelegate OnSetFocus
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                onSetFocus += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                onSetFocus -= value;
            }
        }
        #endregion delegates

        private HwndSource hwndSource;
        private System.Windows.Forms.Integration.ElementHost elementHost;
        private UIElement wpfElement;

        /// <summary>
        /// Событие потери фокуса WPF компонентом.
        /// </summary>
        private OnKillFocusDelegate onKillFocus = delegate(IntPtr NewHandle) { };

        /// <summary>
        /// Событие получения фокуса WPF компонентом.
        /// </summary>
        private OnSetFocusDelegate onSetFocus = delegate(IntPtr OldHandle) { };

        public bool LockMouseWheel = false;

        public WpfHost(IntPtr hwndParent, Rectangle rect, UIElement wpfElement)
            : this(hwndParent, rect, wpfElement, "P5WpfHost")
        {
        }

        /// <summary>
        /// Инициализация внутреннего представления контроллера Wpf/WinForms образа
        /// </summary>
        /// <param name="hwndParent">Handle родительского окна</param>
        /// <param name="rect">Размер WPF-образа</param>
        /// <param name="wpfElement">Элемент WPF</param>
        public WpfHost(IntPtr hwndParent, Rectangle rect, UIElement wpfElement, string name)
        {
            // The window is created as a visible child that clips its children. It is placed at
            // rect in the parent's client coordinates, and name becomes its window name.
            hwndSource = new HwndSource(8, (int)WinConst.WS_CHILD | (int)WinConst.WS_VISIBLE | (int)WinConst.WS_CLIPCHILDREN, 0
                                , rect.Left, rect.Top, rect.Width, rect.Height, name, hwndParent);
            hwndSource.RootVisual = wpfElement;
            this.wpfElement = wpfElement;
            // The hook is added after the visual is set. It then sees every message sent to the
            // HwndSource window before WPF handles it.
            hwndSource.AddHook(new HwndSourceHook(this.HookProc));
        }

        /// <summary>
        /// Implementation of Tab usage
        /// </summary>
        public void DlgCodeWorkaround()
        {
            // This adds a hook alongside HookProc, so it should be called once per host; each call
            // registers the hook again.
            hwndSource.AddHook(DialogCodeHook);
        }

        /// <summary>
        /// Returns IntPtr.Zero when there is no HwndSource, so MoveWindow gets a null window handle
        /// instead of throwing.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                if (this.hwndSource != null)
                    return this.hwndSource.Handle;
                else
                    return IntPtr.Zero;
            }
        }

        public System.Drawing.Size Size
        {
            get
            {
                Win.RECT rect = new Win.RECT();
                // GetWindowRect gives the outer bounds in screen coordinates. Only the width and
                // height are returned, so the window's position does not affect the result.
                Win.GetWindowRect(this.hwndSource.Handle, ref rect);
                return rect.Size;
            }
        }

        public void MoveWindow(Rectangle rect)
        {
            // The flags leave Z-order and activation unchanged and discard the old client contents
            // instead of copying them. rect is in the parent's client coordinates.
            Win.SetWindowPos(this.Handle, IntPtr.Zero, rect.Left, rect.Top, rect.Width, rect.Height, WinConst.SWP_NOACTIVATE | WinConst.SWP_NOOWNERZORDER | WinConst.SWP_NOZORDER | WinConst.SWP_NOCOPYBITS);
        }

        public UIElement WpfElement
        {
            get
            {
                return wpfElement;
            }
        }

        /// <summary>
        /// Освобождение ресурсов контроллера Wpf/WinForms
        /// </summary>
        public void Dispose()
        {
            if (this.hwndSource != null)
                this.hwndSource.Dispose();
            if (this.elementHost != null)
                this.elementHost.Dispose();
        }

        /// <summary>
        /// обработчик сообщений окна, в котором расположен элемент Wpf
        /// В обработчике оповещается о получении и потере фокуса и при необходимости блокируется прокрутка колесом мыши.
        /// </summary>
        private IntPtr HookProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Focus messages are never marked handled and the hook always returns zero, so WPF
            // still processes them after subscribers are notified.
            switch (msg)
            {
                case (int)WinMsg.WM_KILLFOCUS:
                    onKillFocus(wParam);
                    break;
                case (int)WinMsg.WM_SETFOCUS:
                    onSetFocus(wParam);
                    break;
                case (int)WinMsg.WM_MOUSEWHEEL:
                    // When LockMouseWheel is true, wheel messages are marked handled and never
                    // reach WPF, so the content does not scroll.
                    handled = LockMouseWheel;
                    break;
            }
            return IntPtr.Zero;
        }

        private static IntPtr DialogCodeHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WinConst.WM_GETDLGCODE)
            {
                handled = true;
                // Answering WM_GETDLGCODE this way makes a dialog-style parent deliver Tab, arrows
                // and characters to this window instead of using them for navigation.
                return new IntPtr(WinConst.DLGC_WANTALLKEYS | WinConst.DLGC_WANTCHARS);
            }

            return IntPtr.Zero;
        }
    }
}
