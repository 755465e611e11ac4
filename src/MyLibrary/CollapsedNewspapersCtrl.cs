/*
 * Sealed user control whose constructor only loads its markup-defined content through
 * InitializeComponent and adds no behavior of its own.
 */
namespace Wpf.MyLibrary {
    
    
    /// <summary>
    /// CollapsedNewspapersCtrl
    /// </summary>
    public sealed partial class CollapsedNewspapersCtrl : global::System.Windows.Controls.UserControl {
        
        /// <summary>
        /// CollapsedNewspapersCtrl Constructor
        /// </summary>
        public CollapsedNewspapersCtrl() {
            this.InitializeComponent();
        }
    }
}
