using System.Collections.Generic;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Newspapers;

namespace Wpf.ImageWall
{
    public partial class LanguagesFilterControl : UserControl
    {
        public LanguagesFilterControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Works as a command list, like CountriesList: each pick sends the language and then
        /// clears the selection, so the same language can be picked again.
        /// </summary>
        private void LanguagesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = (ListBox) sender;
            if (list.SelectedIndex == -1)
                return;

            var language = ((KeyValuePair<Language, int>) list.SelectedItem).Key;
            list.SelectedIndex = -1;
            Messenger.Default.Send(new LanguageSelectedMsg(language.Name));
        }
    }
}
