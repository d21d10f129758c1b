/*
 * Extends QuestionGroup with a content text, an observable list of ContentNode items and an
 * ImageCollection of options. The parameterless constructor sets Weight to 20, and ClearAll and
 * ExtractLinks pass their work down to each answer and node.
 */
using Simulator.ServiceClasses;
using System.Collections.ObjectModel;

namespace Simulator.DataClasses
{
	public class ContentGroup : QuestionGroup
	{
		public string Content { get;set; }

		public ObservableCollection<ContentNode> Items { get; set; } = new ObservableCollection<ContentNode>();
		public ImageCollection Options { get; set; } = new ImageCollection();

		public ContentGroup()
		{
			Weight = 20;
		}
		/// <summary>
		/// The new Items collection holds the same ContentNode references, and Options the same
		/// exhibits. Weight and IsShown are not copied, so they keep their constructor values.
		/// </summary>
		public ContentGroup(ContentGroup clone)
		{
			this.Id = clone.Id;
			this.Content = clone.Content;
			this.Title = clone.Title;
			this.Options = clone.Options;
			Items = new System.Collections.ObjectModel.ObservableCollection<ContentNode>();
			foreach (var answerItems in clone.Items)
				this.Items.Add(answerItems);
		}

		/// <summary>
		/// This hides the base Copy rather than overriding it, so a call through a QuestionGroup
		/// reference returns a plain QuestionGroup. Here Items and Options are shared with the
		/// original, and Answers starts empty.
		/// </summary>
		public new ContentGroup Copy()
		{
			return new ContentGroup()
			{
				Items = this.Items,
				Options = this.Options,
				IsShown = this.IsShown,
				Content = this.Content,
				Id = this.Id,
				Title = this.Title,
				Weight = this.Weight,
				Answers = new ObservableCollection<Question>()
			};

		}
		public void ClearAll()
		{
			foreach (var answer in Answers)
				answer.ReleaseAnswers();
			foreach (var node in Items)
				node.Reset();
			Answers.Clear();
			Items.Clear();
		}
		internal void ExtractLinks()
		{
			System.Text.RegularExpressions.Regex regex_http = new System.Text.RegularExpressions.Regex(@"\b(?:https?://|www\.)[^ \f\n\r\t\v\]]+\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
			var match = this.Content.Replace(">", "> ").Replace("<", " <");

			foreach (System.Text.RegularExpressions.Match ths in regex_http.Matches(match))
				ExamViewModel.Instance.Warnings.Add(ths.Value);
			foreach (var node in Items)
				node.ExtractLinks();
		}
	}
}
