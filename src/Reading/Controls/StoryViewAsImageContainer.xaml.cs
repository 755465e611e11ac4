/*
 * Hosts a horizontal and a vertical story viewer and keeps only the one matching the current
 * screen orientation visible, re-checking whenever the control's visibility changes or a
 * ScreenOrientationChangedMsg arrives. Releasing the left button on the grid leaves the current
 * mode: the detailed view navigates to the active section, and scroll mode broadcasts a switch to
 * task-refining mode, sets that mode and restarts index generation. Presses on the margins scroll
 * the visible orientation's viewer by one screen.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Messages;
using Microsoft.SceReader.View;
using Wpf.Reading.Controls;
using Wpf.ViewModels;

namespace Wpf.Reading.Controls
{
	/// <summary>
	/// Interaction logic for StoryViewAsImageContainer.xaml
	/// </summary>
	public partial class StoryViewAsImageContainer : UserControl, INotifyPropertyChanged
	{
		public StoryViewAsImageContainer()
		{
			InitializeComponent();
			// Only the viewer for the screen's orientation shows, so taps and swipes reach it.
			IsVisibleChanged += (o, args) => ShowViewerForOrientation();
			Messenger.Default.Register<ScreenOrientationChangedMsg>(this, msg => ShowViewerForOrientation());
		}

		private void ShowViewerForOrientation()
		{
			// Any orientation other than Landscape counts as portrait and shows the vertical
			// viewer.
			bool landscape = ContentDimensions.Instance.ScreenOrientation == ScreenOrientation.Landscape;
			_storyViewAsImageHorizontal.Visibility = landscape ? Visibility.Visible : Visibility.Collapsed;
			_storyViewAsImageVertical.Visibility = landscape ? Visibility.Collapsed : Visibility.Visible;
		}

		private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Modes other than these two ignore the tap.
			switch (ServiceProvider.ViewManager.CurrentViewMode)
			{
				case ViewManager.SectionView.DetailedView:
					ServiceProvider.ViewManager.NavigateToSection(ServiceProvider.ViewManager.ActiveSection.Index);
					break;
				case ViewManager.SectionView.JoyfulScrollMode:
					// The mode change is broadcast before ViewManager's own mode is updated.
					Messenger.Default.Send(new ChangeSectionViewToMsg(ViewManager.SectionView.TaskRefiningMode));
					ServiceProvider.ViewManager.CurrentViewMode = ViewManager.SectionView.TaskRefiningMode;
					DataFeedVM.RestartIndexGeneration();
					break;
			}
		}

		#region INotifyPropertyChanged members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		/// <summary>
		/// The left margin moves forward a screen and the right margin moves back, on whichever
		/// viewer matches the orientation.
		/// </summary>
		private void LeftMarginMouseDown(object sender, MouseButtonEventArgs e)
		{
			(ContentDimensions.Instance.ScreenOrientation == ScreenOrientation.Landscape ? _storyViewAsImageHorizontal : _storyViewAsImageVertical).ScrollToNextScreen();
		}

		private void RightMarginMouseDown(object sender, MouseButtonEventArgs e)
		{
			(ContentDimensions.Instance.ScreenOrientation == ScreenOrientation.Landscape ? _storyViewAsImageHorizontal : _storyViewAsImageVertical).ScrollToPreviousScreen();
		}
	}
}
