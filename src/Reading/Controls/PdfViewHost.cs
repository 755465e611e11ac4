using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Wpf.UI;

namespace Wpf.Reading.Controls
{
    /// <summary>
    /// Hosts the engine's PDF window (MainWindow.GetPdfWindow) as a child window of this element,
    /// at the size it is created with.
    /// </summary>
    public class PdfViewHost : HwndHost
    {
        private const int GWL_STYLE = -16;
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        public PdfViewHost(int width, int height)
        {
            Width = width;
            Height = height;
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // HwndHost accepts only a child window of hwndParent, so the engine's window is made
            // one.
            IntPtr pdfWindow = MainWindow.GetPdfWindow();
            SetWindowLong(pdfWindow, GWL_STYLE, WS_CHILD | WS_VISIBLE);
            SetParent(pdfWindow, hwndParent.Handle);
            return new HandleRef(this, pdfWindow);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // The window is the engine's; it is not destroyed here.
        }
    }
}
