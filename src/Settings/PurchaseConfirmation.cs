/*
 * Dialog window that closes itself when a CloseDialogMsg of the Purchase type arrives, taking its
 * result from the message.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Messages;

namespace Wpf.Settings
{
    public partial class PurchaseConfirmation : Window
    {
        public PurchaseConfirmation()
        {
            InitializeComponent();

            Messenger.Default.Register<CloseDialogMsg>(
                this,
                obj =>
                {
                    if (obj.Type != CloseDialogMsg.DialogType.Purchase)
                        return;

                    // Unregistering before closing stops the closed window from handling later
                    // messages; it removes all of this window's registrations.
                    Messenger.Default.Unregister(this);
                    // WPF only allows DialogResult to be set on a window shown with ShowDialog.
                    DialogResult = obj.DialogResult;
                    Close();
                });
        }
    }
}
