/*
 * Hosts the issue reading surface. Tap and double-tap messages on the default messenger are raised
 * again as bubbling routed events on this control. Two rasterizers are created and follow the view
 * manager's viewing-helper changes. Of the two section views, only the one that matches the screen
 * orientation is shown. Both views receive the data feed's static Sections and Section whenever
 * the DataContext view model reports a property change. Initialize must run with an issue id
 * before MagazinId and IsSmart hold values.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Controls;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Events;
using Microsoft.SceReader.FlowDocumentGeneration;
using Microsoft.SceReader.Messages;
using Microsoft.SceReader.View;
using Wpf.UI;

namespace Wpf.Reading
{
	public partial class IssueViewer : INotifyPropertyChanged
	{
		/// <summary>
		/// Bubble routing lets any ancestor of the viewer handle taps through the Tap and DoubleTap
		/// accessors below, with this control registered as the owner type.
		/// </summary>
		private static readonly RoutedEvent TapEvent
			= EventManager.RegisterRoutedEvent(
			"Tap", RoutingStrategy.Bubble, typeof(TapDelegateHolder.TapEventHandler), typeof(IssueViewer));

		private static readonly RoutedEvent DoubleTapEvent
			= EventManager.RegisterRoutedEvent(
			"DoubleTap", RoutingStrategy.Bubble, typeof(TapDelegateHolder.DoubleTapEventHandler), typeof(IssueViewer));

		private readonly IndexViewRasterizer _indexViewRasterizer;
		private readonly ArticleViewRasterizer _articleViewRasterizer;

		public event PropertyChangedEventHandler PropertyChanged;

		public IssueViewer()
		{
			InitializeComponent();

			// Every TapMsg and DoubleTapMsg on the default messenger is raised again here as a
			// routed event that carries only the message's point.
			Messenger.Default.Register<TapMsg>(this, TapOnSectionView);
			Messenger.Default.Register<DoubleTapMsg>(this, DoubleTapOnSectionView);

			this._indexViewRasterizer = new IndexViewRasterizer();
			this._articleViewRasterizer = new ArticleViewRasterizer();

			// Both rasterizers hear every viewing-helper change from the shared view manager.
			// GetDisplayContext later reads the contexts held by the article rasterizer.
			ViewManager().IssueViewingHelperChanged += this._indexViewRasterizer.OnIssueViewingHelperChanged;
			ViewManager().IssueViewingHelperChanged += this._articleViewRasterizer.OnIssueViewingHelperChanged;

			// Only the section view for the screen's orientation shows.
			IsVisibleChanged += (o, args) => ShowSectionViewForOrientation();
			Messenger.Default.Register<ScreenOrientationChangedMsg>(this, msg => ShowSectionViewForOrientation());

			// DataFeedVM's Sections and Section are static, which a binding reads only once, so its
			// instance PropertyChanged hands them to both section views here.
			((DataFeedVM)DataContext).PropertyChanged += (o, args) =>
			{
				// The DataContext must already be a DataFeedVM when InitializeComponent returns,
				// or the cast above fails inside the constructor. A change to any property name
				// copies both values to both views.
				foreach (var sectionView in new[] { _sectionViewHorizontal, _sectionViewVertical })
				{
					sectionView.Sections = DataFeedVM.Sections;
					sectionView.Section = DataFeedVM.Section;
				}
			};
		}

		private void ShowSectionViewForOrientation()
		{
			// Any orientation other than Landscape counts as portrait, so exactly one of the two
			// views is visible at a time.
			bool landscape = ContentDimensions.Instance.ScreenOrientation == ScreenOrientation.Landscape;
			_sectionViewHorizontal.Visibility = landscape ? Visibility.Visible : Visibility.Collapsed;
			_sectionViewVertical.Visibility = landscape ? Visibility.Collapsed : Visibility.Visible;
		}

		private void DoubleTapOnSectionView(DoubleTapMsg msg)
		{
			this.RaiseEvent(new DoubleTapEventArgs(
				DoubleTapEvent,
				msg.Point));
		}

		public StoriesDisplayContext GetDisplayContext(ViewType viewType)
		{
			return _articleViewRasterizer.DisplayContexts[viewType];
		}

		public int MagazinId { get; private set; }

		public bool IsSmart { get; private set; }

		public event TapDelegateHolder.TapEventHandler Tap
		{
			add { AddHandler(TapEvent, value); }
			remove { RemoveHandler(TapEvent, value); }
		}

		public event TapDelegateHolder.DoubleTapEventHandler DoubleTap
		{
			add { AddHandler(DoubleTapEvent, value); }
			remove { RemoveHandler(DoubleTapEvent, value); }
		}

		private void TapOnSectionView(TapMsg msg)
		{
			this.RaiseEvent(new TapEventArgs(
				TapEvent,
				msg.Point));
		}

		/// <param name="id">Issue ID</param>
		public void Initialize(string id)
		{
			// int.Parse throws for a non-numeric id before the view model is asked to display
			// anything. IsSmart is read only after DisplayIssue, so it reflects the view manager's
			// feed content after that call.
			MagazinId = int.Parse(id);
			((DataFeedVM)DataContext).DisplayIssue(id);
			IsSmart = ViewManager().DataFeedContent != null;
		}

		public int GetCurrentSectionIndex()
		{
			var section = DataFeedVM.Section;
			// With no current section this returns 0, the same value returned for a section whose
			// Index is 0.
			return section == null ? 0 : section.Index;
		}

		public static int GetSectionIndexByPageNumber(int pageIndex)
		{
			var dataFeedContent = ViewManager().DataFeedContent;
			if (dataFeedContent == null)
			{
				return -1;
			}
			var sections = dataFeedContent.Sections;
			if (sections == null)
			{
				return -1;
			}

			// Sections are scanned in order, and the first one whose PageList holds a page with
			// this PageIndex wins. For example, if page 7 sits in the third section, that
			// section's Index is returned. A page found in no section gives -1. Every element must
			// be an NdSection, or Cast throws.
			var section = (from candidate in sections.Cast<NdSection>() from page in candidate.PageList where page.PageIndex == pageIndex select candidate).FirstOrDefault();

			return section == null ? -1 : section.Index;
		}

		private static ViewManager ViewManager()
		{
			return ServiceProvider.ViewManager;
		}

		public void SetPdfPanelVisibility(Visibility vis, string imagePath1, string imagePath2)
		{
			// Both images are cleared first. Hiding the panel therefore drops them, and a null or
			// missing path leaves its image empty instead of keeping an older one.
			_pdfImageBackground1.Source = null;
			_pdfImageBackground2.Source = null;
			if (vis == Visibility.Visible)
			{
				if (imagePath1 != null && File.Exists(imagePath1))
				{
					// new Uri needs an absolute path here; a relative path raises
					// UriFormatException.
					_pdfImageBackground1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePath1));
				}
				if (imagePath2 != null && File.Exists(imagePath2))
				{
					_pdfImageBackground2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePath2));
				}
			}

			_pdfImagePanel.Visibility = vis;
		}
	}
}
