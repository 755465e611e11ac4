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
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public partial class MyNewspapersView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        internal System.Windows.Controls.Grid _top;
        internal System.Windows.Controls.Border _border;
        internal System.Windows.Controls.Label _mylibrarylabel;
        internal System.Windows.Controls.ListBox _issues;
        internal System.Windows.Controls.Grid _manage;
        internal System.Windows.Controls.Button _managebtn;
        internal System.Windows.Controls.Grid _managegrid;
        internal System.Windows.Controls.Label _managelabel;
        private bool _contentLoaded;
        /// <summary>
        /// MyNewspapersView
        /// </summary>
        public MyNewspapersView()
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
            System.Uri resourceLocater = new System.Uri("/Wpf;component/mylibrary/mynewspapersview.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this._top = ((System.Windows.Controls.Grid)(target));
                    return;
                case 2:
                    this._border = ((System.Windows.Controls.Border)(target));
                    return;
                case 3:
                    this._mylibrarylabel = ((System.Windows.Controls.Label)(target));
                    return;
                case 4:
                    this._issues = ((System.Windows.Controls.ListBox)(target));
                    return;
                case 5:
                    this._manage = ((System.Windows.Controls.Grid)(target));
                    return;
                case 6:
                    this._managebtn = ((System.Windows.Controls.Button)(target));
                    return;
                case 7:
                    this._managegrid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 8:
                    this._managelabel = ((System.Windows.Controls.Label)(target));
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
