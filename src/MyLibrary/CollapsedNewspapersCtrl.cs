#pragma warning disable 1591

namespace Wpf.MyLibrary {
    
    
    /// <summary>
    /// CollapsedNewspapersCtrl
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public sealed class CollapsedNewspapersCtrl : global::System.Windows.Controls.UserControl, 
        global::System.Windows.Markup.IComponentConnector {
        
        internal global::System.Windows.Controls.Button _btn;
        
        internal global::System.Windows.Controls.Grid _grid;
        
        internal global::System.Windows.Controls.Grid _gridImgs;
        
        internal global::System.Windows.Controls.Image _ldimg;
        
        internal global::System.Windows.Shapes.Rectangle _rect;
        
        internal global::System.Windows.Controls.Grid _gridInfo;
        
        internal global::System.Windows.Controls.ProgressBar _progress;
        
        internal global::System.Windows.Controls.Label _label;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// CollapsedNewspapersCtrl Constructor
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public CollapsedNewspapersCtrl() {
            this.InitializeComponent();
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
            global::System.Uri resourceLocater = new global::System.Uri("/Wpf;component/mylibrary/collapsednewspapersctrl.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\MyLibrary\CollapsedNewspapersCtrl.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this._btn = ((global::System.Windows.Controls.Button)(target));
            return;
            case 2:
            this._grid = ((global::System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this._gridImgs = ((global::System.Windows.Controls.Grid)(target));
            return;
            case 4:
            this._ldimg = ((global::System.Windows.Controls.Image)(target));
            return;
            case 5:
            this._rect = ((global::System.Windows.Shapes.Rectangle)(target));
            return;
            case 6:
            this._gridInfo = ((global::System.Windows.Controls.Grid)(target));
            return;
            case 7:
            this._progress = ((global::System.Windows.Controls.ProgressBar)(target));
            return;
            case 8:
            this._label = ((global::System.Windows.Controls.Label)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
