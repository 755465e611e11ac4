/*
 * Code-behind for the settings Updates panel. It only loads its markup, so anything the panel
 * shows or does is defined in XAML.
 */
namespace Wpf.Settings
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
    using System.Windows.Media.Animation;
    using ViewModels;
    
    
    /// <summary>
    /// Updates
    /// </summary>
    public partial class Updates : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Updates
        /// </summary>
        public Updates()
        {
            // Loads the markup-defined children, and no state is set here, so the view has nothing
            // to show before this call.
            this.InitializeComponent();
        }
    }
}
