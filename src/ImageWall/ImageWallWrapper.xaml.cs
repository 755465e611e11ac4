using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Wpf.ImageWall
{
    /// <summary>
    /// Interaction logic for ImageWallWrapper.xaml
    /// </summary>
    public partial class ImageWallWrapper : UserControl
    {
        /// <summary>
        /// Gets the image wall.
        /// </summary>
        public ImageWall Wall
        {
            get { return _wall; }
        }

        public ImageWallWrapper()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Causes the image wall to re-paint itself.
        /// </summary>
        public void Refresh()
        {
            // Queued rather than called directly, so callers on any thread return at once and the
            // repaint runs later on the interface thread.
            Dispatcher.BeginInvoke(new Action(_wall.Refresh));
        }
    }
}
