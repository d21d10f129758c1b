/*
 * A user control that shows the comments for a question in a list. Loading runs only when the
 * DataContext is a Question, and then resets the list so that no earlier items remain bound.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Simulator.DataClasses.ServiceDatas;
using Simulator.Repos;
using Simulator.ServiceClasses;

namespace Simulator.Controls.Views
{
    public partial class CommentsView : UserControl
    {
        private List<CommentVote> comments =
            null;

        public CommentsView()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Returns at once unless the DataContext is a Question. Otherwise it clears the list's
        /// items source.
        /// </summary>
        public async Task LoadCommentsAsync()
        {
            DataClasses.Question question = this.DataContext as DataClasses.Question;
            if (question == null) return;

            // A null ItemsSource detaches the previous collection, so the list shows nothing until
            // a new source is set.
            commentList.ItemsSource = null;
        }

        private void OnCommentClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
