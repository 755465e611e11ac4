using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Messages;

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
    }
}
