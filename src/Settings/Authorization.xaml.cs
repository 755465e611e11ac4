using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Messages;
using Wpf.ViewModels;

namespace Wpf.Settings
{
    public partial class Authorization
    {
        public Authorization()
        {
            InitializeComponent();

            var url = @"http://www.brarevik.example/brarevik/showlink.aspx?pageid=AccountingRegistration";
            // Every DoRegistrationMsg opens the account registration page in a modal browser
            // dialog.
            Messenger.Default.Register<DoRegistrationMsg>(
                this, 
                a => new BrowserControl(url).ShowDialog());
        }

        /// <summary>
        /// RelayCommand does not requery by itself, so the sign-in button is re-enabled here as
        /// the boxes fill.
        /// </summary>
        private void CredentialsChanged(object sender, TextChangedEventArgs e)
        {
            VMLocator.Instance.AuthorizationDataVM.AutorizeCmd.RaiseCanExecuteChanged();
        }
    }
}
