/*
 * Code-behind for the settings About panel, a user control with no logic of its own beyond loading
 * its markup.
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
    
    
    /// <summary>
    /// About
    /// </summary>
    public partial class About : System.Windows.Controls.UserControl
    {
        public About()
        {
            // Builds the element tree defined in markup. Nothing else happens when the control is
            // constructed.
            this.InitializeComponent();
        }
    }
}
