/*
 * Displays one cover bitmap at its own pixel size. Assigning the BitmapSource dependency property
 * runs a change callback that sizes the named _img element from the bitmap's pixel dimensions and
 * then shows the bitmap in it.
 */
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
    public partial class IssueCoverView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// BitmapSourceProperty
        /// </summary>
        public static DependencyProperty BitmapSourceProperty = DependencyProperty.Register("BitmapSource", typeof(ImageSource), typeof(IssueCoverView), new PropertyMetadata(OnImageSourceSet));

        /// <summary>
        /// Runs on each change of BitmapSourceProperty; null returns early, so the previous bitmap
        /// and its size stay on screen.
        /// </summary>
        private static void OnImageSourceSet(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if(e.NewValue == null) {
                return;
            }
            
            // The property is typed ImageSource, but only a BitmapSource works here; any other
            // ImageSource makes this cast throw.
            BitmapSource bitmap = (BitmapSource)e.NewValue;
            Image image = ((IssueCoverView)d)._img;

            // The size is set from pixel counts passed through ScreenDPIResolver.PixToDevIndPix,
            // so the image keeps its pixel size instead of stretching to fit.
            image.Width = ScreenDPIResolver.PixToDevIndPix(bitmap.PixelWidth);
            image.Height = ScreenDPIResolver.PixToDevIndPix(bitmap.PixelHeight);

            ((IssueCoverView)d)._img.Source = bitmap;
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
