#pragma warning disable 1591

namespace Wpf.MyLibrary {
    
    
    /// <summary>
    /// CollapsedNewspapersCtrl
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public sealed partial class CollapsedNewspapersCtrl : global::System.Windows.Controls.UserControl, 
        global::System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// CollapsedNewspapersCtrl Constructor
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public CollapsedNewspapersCtrl() {
            this.InitializeComponent();
        }
    }
}
