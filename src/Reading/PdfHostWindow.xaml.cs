/*
 * Hosts a PDF view in this control and keeps it fitted to the visible area between the control
 * bars. The view starts at the primary screen's size and is then resized whenever a
 * VisibleAreaChangedMsg arrives.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Messages;
using Wpf.Reading.Controls;

namespace Wpf.Reading
{
    public partial class PdfHostWindow : UserControl
    {
        public PdfHostWindow()
        {
            InitializeComponent();

            // The casts truncate any fractional screen size to whole units.
            int width = (int)SystemParameters.PrimaryScreenWidth;
            int height = (int)SystemParameters.FullPrimaryScreenHeight;
            ControlHostElement.Child = new PdfViewHost(width, height);

            // The PDF window sits between the visible control bars.
            Messenger.Default.Register<VisibleAreaChangedMsg>(this, msg =>
            {
                Margin = msg.TopBarMargin;
                // This cast relies on the child being the PdfViewHost assigned in this
                // constructor.
                var pdfView = (PdfViewHost)ControlHostElement.Child;
                pdfView.Width = msg.VisibleArea.Width;
                pdfView.Height = msg.VisibleArea.Height;
            });
        }
    }
}
