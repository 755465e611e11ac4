namespace Wpf.MyLibrary
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using Microsoft.SceReader;
    
    /// <summary>
    /// IssueCoverView
    /// </summary>
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public partial class IssueCoverView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// BitmapSourceProperty
        /// </summary>
        public static DependencyProperty BitmapSourceProperty = DependencyProperty.Register("BitmapSource", typeof(ImageSource), typeof(IssueCoverView), new PropertyMetadata(new PropertyChangedCallback(IssueCoverView.OnImageSourceSet)));

        private static void OnImageSourceSet(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if(e.NewValue == null) {
                return;
            }
            
            BitmapSource b = (BitmapSource)e.NewValue;
            Image image = ((IssueCoverView)d)._img;

            image.Width = ScreenDPIResolver.PixToDevIndPix(b.PixelWidth);
            image.Height = ScreenDPIResolver.PixToDevIndPix(b.PixelHeight);

            ((IssueCoverView)d)._img.Source = b;
        }

        public ImageSource BitmapSource {
            get { return (ImageSource)GetValue(BitmapSourceProperty); }
            set { SetValue(BitmapSourceProperty, value); }
        }

        /// <summary>
        /// IssueCoverView
        /// </summary>
        public IssueCoverView() {
            this.InitializeComponent();
        }
    }
}
