/*
 * Filter panel that switches between a country list, a language list and an issue list, all bound
 * to one FilterVM. Country and language choices arrive as messenger messages; each one narrows the
 * FilterVM and then switches to the issue list. Every mode change starts with CollapseAll and then
 * shows only its own parts.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using Wpf.ViewModels;
namespace Wpf.ImageWall
{
  /// <summary>
  /// Interaction logic for FilterControl.xaml
  /// </summary>
  public partial class FilterControl : UserControl
  {
    readonly FilterVM _filter;

    public FilterControl()
    {
      // DataContext is set before InitializeComponent so the XAML bindings resolve against this
      // FilterVM from the start.
      _filter = new FilterVM();
      DataContext = _filter;
      InitializeComponent();

      SetCountryMode();
      // Whenever the control becomes visible again, for example after it collapsed itself to open
      // an issue, it returns to the country view.
      IsVisibleChanged += (sender, e) =>
        {
          if (IsVisible)
            SetCountryMode();
        };

      Messenger.Default.Register<LanguageSelectedMsg>(this, LanguageSelected);
      Messenger.Default.Register<CountrySelectedMsg>(this, CountrySelected);
    }

    private void CountrySelected(CountrySelectedMsg msg)
    {
      _filter.FilterByCountryCode(msg.Country);
      SetIssueMode();
    }

    private void LanguageSelected(LanguageSelectedMsg msg)
    {
      _filter.FilterByLanguage(msg.Language);
      SetIssueMode();
    }

    private void _issues_NewspaperSelected(object sender, RoutedEventArgs e)
    {
      // The control hides itself before opening the issue, and the IsVisibleChanged handler resets
      // it to country mode when it is shown again.
      Visibility = Visibility.Collapsed;
      _filter.OpenSelectedIssue((e as NewspaperSelectedEventArgs).Cid);
    }

    private void CountryButtonClick(object sender, RoutedEventArgs e)
    {
      SetCountryMode();
    }

    private void SetIssueMode()
    {
      CollapseAll();
      _issues.Visibility = Visibility.Visible;
    }

    private void SetCountryMode()
    {
      CollapseAll();
      _bottomStrip.Visibility = Visibility.Visible;
      SetButtonInactive(_languageButton);
      _countriesFilter.Visibility = Visibility.Visible;
    }

    private void CollapseAll()
    {
      _languagesFilter.Visibility = Visibility.Collapsed;
      _countriesFilter.Visibility = Visibility.Collapsed;
      _bottomStrip.Visibility = Visibility.Collapsed;
      _issues.Visibility = Visibility.Collapsed;

      SetButtonActive(_languageButton);
      SetButtonActive(_countriesButton);
    }

    /// <summary>
    /// Each button's content is a Grid whose first child shows the active look and whose second
    /// child shows the inactive look. CollapseAll marks both buttons active, so each mode method
    /// marks the other button inactive after calling it.
    /// </summary>
    private static void SetButtonActive(Button button)
    {
      (button.Content as Grid).Children[0].Visibility = Visibility.Visible;
      (button.Content as Grid).Children[1].Visibility = Visibility.Collapsed;
    }

    private static void SetButtonInactive(Button button)
    {
      (button.Content as Grid).Children[0].Visibility = Visibility.Collapsed;
      (button.Content as Grid).Children[1].Visibility = Visibility.Visible;
    }

    private void LanguageButtonClick(object sender, RoutedEventArgs e)
    {
      SetLanguageMode();
    }

    private void SetLanguageMode()
    {
      CollapseAll();
      _bottomStrip.Visibility = Visibility.Visible;
      SetButtonInactive(_countriesButton);
      _languagesFilter.Visibility = Visibility.Visible;
    }
  }
}
