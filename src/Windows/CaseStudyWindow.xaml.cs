/*
 * Shows a case study. The view model holds a title, a list of pages and the exhibits, and
 * LoadGroup fills all three from a ContentGroup. The window binds to that view model and selects
 * the first page once loaded. Each selection change renders the chosen page's HTML into the viewer
 * through XamlTextHelper.HtmlToDocument. Escape closes the window.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Simulator.DataClasses;
using Simulator.ServiceClasses;

namespace Simulator.Windows
{
    /// <summary>
    /// The case-study window: the case's text and pages, and its exhibits.
    /// </summary>
    public partial class CaseStudyWindow : Window
    {
        /// <summary>
        /// Created with the window; callers fill it through ViewModel.LoadGroup.
        /// </summary>
        public CaseStudyViewModel ViewModel { get; } = new CaseStudyViewModel();

        public CaseStudyWindow()
        {
            InitializeComponent();
            DataContext = ViewModel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting the index raises SelectionChanged, so the case's own text is rendered as
            // soon as the window opens.
            PageList.SelectedIndex = 0;
        }

        private void PageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no page selected the content is null, which HtmlToDocument turns into an empty
            // document.
            PageView.DocumentViewer.Document = XamlTextHelper.HtmlToDocument((PageList.SelectedItem as ContentNode)?.Content);
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }

        public class CaseStudyViewModel : ObservableBase
        {
            private string title = "";
            public string Title { get => title; set => SetProperty(ref title, value); }

            /// <summary>
            /// The case's own text first, then its pages.
            /// </summary>
            public ObservableCollection<ContentNode> Pages { get; } = new ObservableCollection<ContentNode>();

            private ImageCollection exhibits = new ImageCollection();
            public ImageCollection Exhibits { get => exhibits; set => SetProperty(ref exhibits, value); }

            /// <summary>
            /// Clears the previous pages before refilling, so loading another group does not append
            /// to the last one.
            /// </summary>
            public void LoadGroup(ContentGroup group)
            {
                Title = group.Title;
                Pages.Clear();
                // The group's own text becomes a synthetic first page carrying the group's title.
                Pages.Add(new ContentNode { Title = group.Title, Content = group.Content });
                foreach (ContentNode page in group.Items) Pages.Add(page);
                // The exhibits are the group's Options collection itself, assigned through the
                // property so bindings are notified.
                Exhibits = group.Options;
            }
        }
    }
}
