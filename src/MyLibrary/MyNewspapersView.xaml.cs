/*
 * Code-behind for a newspapers list view. It has no logic of its own; all layout and any bindings
 * come from the markup that InitializeComponent loads.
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
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// MyNewspapersView
    /// </summary>
    public partial class MyNewspapersView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// MyNewspapersView
        /// </summary>
        public MyNewspapersView()
        {
            // Must run first, because it builds the markup-defined element tree that the control
            // shows.
            this.InitializeComponent();
        }
    }
}
