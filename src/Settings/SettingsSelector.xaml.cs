/*
 * Makes this settings control visible whenever a DisplayOptionSelector message arrives, ignoring
 * the message's contents.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Messages;

namespace Wpf.Settings
{
    public partial class SettingsSelector
    {
        public SettingsSelector()
        {
            InitializeComponent();

            Messenger.Default.Register<DisplayOptionSelector>(this, (dispOpt) =>
            {
                // Nothing here hides it again.
                Visibility = Visibility.Visible;
            });
        }
    }
}
