/*
 * Holds one exam's metadata, its Assessment questions and its ExamSection attachments, with JSON
 * names for the persisted fields. Prepare derives a tag-free description and reports any links in
 * the description as warnings in the view model. Reset returns the exam to an empty state.
 * FindQuestion and FindAnswer look items up by name and by answer id, and CountPoints totals the
 * CountQuestions of each assessment.
 */
using Newtonsoft.Json;
using Simulator.ServiceClasses;
using System;
using System.Linq;

namespace Simulator.DataClasses
{
	public class Exam
	{
		[JsonProperty(PropertyName = "id")]
		public System.Guid Id { get; set; }
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }
		[JsonProperty(PropertyName = "number")]
		public string Number { get; set; }
		[JsonProperty(PropertyName = "counter")]
		public int Counter { get; set; }
		[JsonProperty(PropertyName = "timeLimitMinutes")]
		public int TimeLimitMinutes { get; set; }
		[JsonProperty(PropertyName = "description")]
		public string Description { get; set; }
		[JsonProperty(PropertyName = "fileName")]
		public string FileName { get; set; }
		[JsonProperty(PropertyName = "testVersion")]
		public string TestVersion { get; set; }
		[JsonProperty(PropertyName = "dateDate")]
		public string ExamDate { get; set; }
		[JsonProperty(PropertyName = "examAuthor")]
		public string Author { get; set; }

		public string PlainDescription { get; set; }
		[JsonProperty(PropertyName = "hash")]
		public string Hash { get; set; }


		public System.Collections.ObjectModel.ObservableCollection<Assessment> Questions { get; set; }
		public System.Collections.ObjectModel.ObservableCollection<ExamSection> Attachments { get; set; }


		[JsonProperty(PropertyName = "apiKey")]
		public KeyPair ApiKey = new KeyPair("", "");

		public ActivationState Format = ActivationState.Active;
		public KeyPair SecondaryApiKey = new KeyPair("", "");
		public Exam()
		{
			// Counter starts at 0 here but Reset sets it to 800. Description must stay non-null
			// because ExtractLinks calls Replace on it.
			Counter = TimeLimitMinutes = 0;
			Description = FileName = Number = Name = "";
			Questions = new System.Collections.ObjectModel.ObservableCollection<Assessment>();
			Attachments = new System.Collections.ObjectModel.ObservableCollection<ExamSection>();
		}

		internal void ExtractLinks()
		{
			System.Text.RegularExpressions.Regex regex_http = new System.Text.RegularExpressions.Regex(@"\b(?:https?://|www\.)[^ \f\n\r\t\v\]]+\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
			var match = this.Description.Replace(">", "> ").Replace("<", " <");

			foreach (System.Text.RegularExpressions.Match ths in regex_http.Matches(match))
				ExamViewModel.Instance.Warnings.Add(ths.Value);
		}

		public void Prepare()
		{
			// Tags are stripped before links are extracted, and the link scan reads the raw
			// Description, not PlainDescription.
			this.PlainDescription = RichTextHelper.StripTags(this.Description).Trim();
			this.ExtractLinks();
		}
		public void Reset()
		{
			TimeLimitMinutes = 0;
			Counter = 800;
			this.Description = this.FileName = Number = Name = "";
			ExamDate = Author = TestVersion = "";
			foreach (var questionItems in this.Questions)
			{
				// Each assessment's own Clear runs before the list is emptied.
				questionItems.Clear();
			}

			try
			{
				// Attachments is cleared on the UI dispatcher thread. An exception there is shown
				// in a message box, and Reset then goes on to clear Questions.
				System.Windows.Application.Current.Dispatcher.Invoke(() =>
				{
					Attachments.Clear();
				});
			}
			catch (Exception e)
			{
				System.Windows.MessageBox.Show(e.Message);
			}
			Questions.Clear();
		}

		public Assessment FindQuestion(string name)
		{
			return Questions.FirstOrDefault(x => x.Name == name);
		}

		public Question FindAnswer(Guid answer_id)
		{
			// Searches every assessment's Questions in order and returns the first one with a
			// matching Id, or null when none matches.
			foreach (var eq in Questions)
			{
				foreach (var ip in eq.Questions)
				{
					if (ip.Id == answer_id)
						return ip;
				}
			}

			return null;
		}

		public int CountPoints()
		{
			if (Questions == null) return 0;
			int count = 0;
			foreach (var eq in Questions)
				count += eq.CountQuestions();
			return count;
		}
	}
}
