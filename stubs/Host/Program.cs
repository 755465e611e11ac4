// Stand-in for the host reader engine: creates the adapter and the front end, wires the adapter's callbacks and runs the application.
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using Wpf.Interop;
using Wpf.UI;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // The front end copies its data files from the working folder, so it runs in the program's.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var app = new Application();
            var adapter = new AlvaLinAdapter(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AlvaLin"));
            // The engine's PDF view: a blank native window (no PDF is rendered here), hidden until PdfViewHost makes it its child.
            var pdfView = new HwndSource(new HwndSourceParameters("PDF view") { WindowStyle = 0 });
            adapter.PdfWinHandle = pdfView.Handle.ToInt32();
            var view = new MainWindow(adapter);
            adapter.OnLibraryChanged = view.OnLibraryChanged;
            adapter.OnGotIssueDates = view.OnGotIssueDates;
            adapter.OnCidSubs = view.OnCidSubs;
            adapter.OnPurchaseConfirmation = view.OnPurchaseConfirmation;
            adapter.SendAlertMessage = view.SendAlertMessage;
            adapter.OnExit = app.Shutdown;
            var window = new Window { Title = "AlvaLin", Content = view, WindowState = WindowState.Maximized };
            window.SourceInitialized += (sender, args) => view.SetHwnd(new WindowInteropHelper(window).Handle);
            app.Run(window);
            GC.KeepAlive(pdfView);
        }
    }
}
