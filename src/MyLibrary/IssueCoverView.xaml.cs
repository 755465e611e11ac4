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

        internal System.Windows.Controls.StackPanel _panel;
        internal System.Windows.Controls.Button _btn;
        internal System.Windows.Controls.Image _img;
        internal System.Windows.Controls.Image _delbtn;
        internal System.Windows.Controls.ProgressBar _progressBar;
        internal System.Windows.Shapes.Rectangle _rect;
        private bool _contentLoaded;

        /// <summary>
        /// IssueCoverView
        /// </summary>
        public IssueCoverView() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [DebuggerNonUserCode()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Wpf;component/mylibrary/issuecoverview.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this._panel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 2:
            this._btn = ((System.Windows.Controls.Button)(target));
            return;
            case 3:
            this._img = ((System.Windows.Controls.Image)(target));
            return;
            case 4:
            this._delbtn = ((System.Windows.Controls.Image)(target));
            return;
            case 5:
            this._progressBar = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 6:
            this._rect = ((System.Windows.Shapes.Rectangle)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
