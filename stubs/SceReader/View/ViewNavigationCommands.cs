// Stand-in for the Microsoft.SceReader framework: the view manager's navigation commands.
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Microsoft.SceReader.Data;

namespace Microsoft.SceReader.View
{
    public class ViewNavigationCommands
    {
        internal ViewNavigationCommands(ViewManager viewManager)
        {
            NavigateToSectionCommand = new RelayCommand<Section>(
                section => viewManager.NavigateToSection(section.Index, ViewManager.ForceNavigate.AlwaysForce), true);
            NavigateToStoryRelativeCommand = new RelayCommand<NdStory>(story => viewManager.NavigateToStory(story), true);
        }

        /// <summary>
        /// Parameter: the Section to show, even when it already shows.
        /// </summary>
        public ICommand NavigateToSectionCommand { get; }

        /// <summary>
        /// Parameter: the NdStory to open.
        /// </summary>
        public ICommand NavigateToStoryRelativeCommand { get; }
    }
}
