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
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public partial class About : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        private bool _contentLoaded;

        public About()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [DebuggerNonUserCode()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Wpf;component/settings/about.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }
    }
}
