#pragma warning disable 1591

namespace Wpf.Reading {
    
    
    /// <summary>
    /// BottomNavigator
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public class BottomNavigator : global::System.Windows.Controls.UserControl, 
        global::System.Windows.Markup.IComponentConnector {
        
        internal global::System.Windows.Controls.Grid _ctrl;
        
        internal global::System.Windows.Controls.Grid _body;
        
        internal global::System.Windows.Controls.Grid _viewselector;
        
        internal global::System.Windows.Controls.Button _btn_pdfview;
        
        internal global::System.Windows.Controls.Button _btn_pdfsectionview;
        
        internal global::Wpf.Reading.SectionSelector sectionview_nav;
        
        private bool _contentLoaded;
        
        public double Height {
            get {
                return _body.Height;
            }
        }
        
        /// <summary>
        /// Constructor for BottomNavigator
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public BottomNavigator() {
            this.InitializeComponent();
            _ctrl.Height = Microsoft.SceReader.ScreenDPIResolver.PixToDevIndPix(_ctrl.Height);
            _body.Height = Microsoft.SceReader.ScreenDPIResolver.PixToDevIndPix(_body.Height);
        }
        
        public void SetSectionList() {
            global::Microsoft.SceReader.ServiceProvider.ViewManager.ActiveSection = null;
            sectionview_nav.SetSectionList((global::Microsoft.SceReader.ServiceProvider.ViewManager.DataFeedContent != null) 
                        ? global::Microsoft.SceReader.ServiceProvider.ViewManager.DataFeedContent.Sections
                        : null);
        }
        
        public void SetControlBar(ControlBar type) {
            switch (type) {
                case ControlBar.SectionView:
                // Fall through.
                case ControlBar.PdfView:
                    _viewselector.Visibility = global::System.Windows.Visibility.Visible;
                    this.IsEnabled = true;
                    this.Visibility = global::System.Windows.Visibility.Visible;
                    break;
                    case ControlBar.TopStories:
                    _viewselector.Visibility = global::System.Windows.Visibility.Collapsed;
                    this.IsEnabled = true;
                    this.Visibility = global::System.Windows.Visibility.Visible;
                    break;
                    case ControlBar.Wall:
                    // Fall through.
                    case ControlBar.MyLibrary:
                    this.IsEnabled = false;
                    this.Visibility = global::System.Windows.Visibility.Collapsed;
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/Wpf;component/reading/bottomnavigator.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\Reading\BottomNavigator.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal global::System.Delegate _CreateDelegate(global::System.Type delegateType, string handler) {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this._ctrl = ((global::System.Windows.Controls.Grid)(target));
            return;
            case 2:
            this._body = ((global::System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this._viewselector = ((global::System.Windows.Controls.Grid)(target));
            return;
            case 4:
            this._btn_pdfview = ((global::System.Windows.Controls.Button)(target));
            return;
            case 5:
            this._btn_pdfsectionview = ((global::System.Windows.Controls.Button)(target));
            return;
            case 6:
            this.sectionview_nav = ((global::Wpf.Reading.SectionSelector)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
