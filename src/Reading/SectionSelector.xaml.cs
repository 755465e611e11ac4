/*
 * Drives a horizontal list of section titles. SetSectionList fills the list box from a
 * SectionCollection and keeps that collection in _sectionsList, so a selected index maps back to
 * its section. A mouse-up on the list sets the active section and runs the navigate command.
 * ExtSectionChangedMsg moves the selection when navigation happens elsewhere. The previous and
 * next buttons scroll the inner StackPanel by one line, and after each layout pass their enabled
 * state is recomputed from the panel's offset and viewport.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Messages;
using static Microsoft.SceReader.ServiceProvider;
using System;

namespace Wpf.Reading
{
    public partial class SectionSelector
    {
        private const int MaxSectionTitleLength = 40;
        private const string DummyTitlePrefix = "BrareVik.com - ";
        private SectionCollection _sectionsList;

        public SectionSelector()
        {
            InitializeComponent();
            Messenger.Default.Register<ExtSectionChangedMsg>(this, SyncSelector);
            _sections.MouseUp += (sender, args) => SwitchToSelectedSection();
            LayoutUpdated += SectionSelectorLayoutUpdated;
        }

        private void SectionSelectorLayoutUpdated(object sender, EventArgs e)
        {
            StackPanel panel = FindVisualChild<StackPanel>(_sections);

            // If no StackPanel is found in the visual tree, the buttons are left unchanged.
            if (panel == null) return;

            _btn_prev.IsEnabled = panel.HorizontalOffset > 0;
            // Offset plus viewport is compared with the item count. For example, offset 3 and
            // viewport 5 over 10 items gives 8 < 10, so next stays enabled.
            _btn_next.IsEnabled = (panel.HorizontalOffset + panel.ViewportWidth) < _sections.Items.Count;
        }

        private void SwitchToSelectedSection()
        {
            var index = _sections.SelectedIndex;
            if (index < 0) return;
            // List box items are added in the same order as _sectionsList, so the selected index
            // maps directly to a section.
            var section = _sectionsList[index];
            ViewManager.ActiveSection = section;
            ViewManager.NavigationCommands.NavigateToSectionCommand.Execute(section);
        }

        private void SyncSelector(ExtSectionChangedMsg msg)
        {
            if (_sections.SelectedIndex != msg.SectionId)
            {
                NavigatedToSection(msg.SectionId);
            }
        }

        private static string TruncateSectionTitle(string s)
        {
            // Example: a title still 50 characters long after the prefix is cut to 40 characters,
            // then back to its last space, and gets "..." appended. If there is no space after
            // index 0, the 40-character cut is kept.
            if (s.StartsWith(DummyTitlePrefix))
                s = s.Substring(DummyTitlePrefix.Length);
            if (s.Length <= MaxSectionTitleLength)
                return s;

            s = s.Substring(0, MaxSectionTitleLength);
            int lastSpace = s.LastIndexOf(' ');
            s = (lastSpace > 0 ? s.Substring(0, lastSpace) : s) + "...";
            return s;
        }

        public void SetSectionList(SectionCollection sections)
        {
            _sections.Items.Clear();
            _sectionsList = sections; // store the sections list for future reference
            if (sections == null || sections.Count == 0)
                return;

            foreach (var section in sections)
            {
                _sections.Items.Add(new ListBoxItem
                {
                    Template = (ControlTemplate)Resources["SectionItem"],
                    Content = TruncateSectionTitle(section.Title)
                });
            }

            // Selecting and scrolling to the first item puts the view at the start, so prev starts
            // disabled and next enabled without waiting for layout.
            _sections.SelectedIndex = 0;
            _sections.ScrollIntoView(_sections.Items[_sections.SelectedIndex]);

            _btn_prev.IsEnabled = false;
            _btn_next.IsEnabled = true;
        }

        private void SelectNextSection(object sender, RoutedEventArgs e)
        {
            StackPanel panel = FindVisualChild<StackPanel>(_sections);
            panel.LineRight();
            e.Handled = true; // prevent the event from going down the line
        }

        private void SelectPrevSection(object sender, RoutedEventArgs e)
        {
            StackPanel panel = FindVisualChild<StackPanel>(_sections);
            panel.LineLeft();
            e.Handled = true; // prevent the event from going down the line
        }

        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // This is a depth-first search that returns the first match, checking each child
            // before descending into it.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                    return ((T)child);
                child = FindVisualChild<T>(child);
                if (child != null)
                    return (T)child;
            }
            return null;
        }

        private void NavigatedToSection(int index)
        {
            // Nothing happens when the index is already selected, so a repeated message does not
            // scroll again.
            if (index != _sections.SelectedIndex)
            {
                _sections.ScrollIntoView(_sections.Items[index]);
                _sections.SelectedIndex = index;
            }
        }

        public int GetSelectedIndex()
        {
            return _sections.SelectedIndex;
        }
    }
}
