/*
 * Groups Question answers under an id, a title, a weight and a shown flag. Copy duplicates the
 * scalar fields with an empty answer list. Reset releases each answer and then empties the list,
 * while ClearAnswers keeps the answers and only wipes each one's user answer, stored answer,
 * feedback, mark and score.
 */
using System;
using System.Collections.ObjectModel;
using Simulator.ServiceClasses;

namespace Simulator.DataClasses
{
	public class QuestionGroup
	{
		public Guid Id { get; set; }

		public bool IsShown { get; set; }

		public int Weight { get; set; }

		public string Title { get; set; }

		public System.Collections.ObjectModel.ObservableCollection<Question> Answers { get; set; } = new System.Collections.ObjectModel.ObservableCollection<Question>();

		public QuestionGroup()
		{
			Title = "";
			Weight = 20;
			IsShown = true;
			Answers = new System.Collections.ObjectModel.ObservableCollection<Question>();
		}

		public QuestionGroup Copy()
		{
			return new QuestionGroup()
			{
				Id = Id,
				Title = Title,
				Weight = Weight,
				IsShown = IsShown,
				Answers = new ObservableCollection<Question>(),
			};
		}
		public void Reset()
		{
			foreach (var answ in Answers)
				answ.ReleaseAnswers();
			Answers.Clear();
		}

		public void ClearAnswers()
		{
			foreach (var answ in Answers)
			{
				answ.UserAnswer = "";
				answ.StoredAnswer = "";
				answ.Feedback = "";
				answ.IsMarked = false;
				answ.Score = 0d;
			}
		}

		public void ShuffleAnswers()
		{
			ListExtensions.Shuffle<Question>(this.Answers);
		}
	}


}
