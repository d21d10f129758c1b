/*
 * Persists per-file exam settings as JSON at the path that AppPaths.ConfFilePath builds from
 * FileName. Load reads that file into a temporary instance and copies its fields across, resolving
 * SelectedQuestion from the selected course by the stored Id. When no file exists, Load writes the
 * defaults instead. Save recomputes Id from SelectedQuestion before serializing, so the selection
 * is stored as a Guid.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Simulator.ServiceClasses;

namespace Simulator.DataClasses
{
	/**
	 * Exam file settings
	 * */
	public class ExamFile : ObservableBase
	{
		private string _title_test = "";

		[JsonIgnore]
		public Assessment SelectedQuestion { get; set; }

		public Guid Id { get; set; }

		public string Label { get; set; }

		[JsonProperty(PropertyName = "fileName")]
		public string FileName { get; set; }

		public string Title
		{
			get
			{
				// A title that is empty or whitespace reads as the text DecryptAes returns for the
				// fixed string.
				return string.IsNullOrEmpty(_title_test.Trim()) ? StringHelpers.DecryptAes("h2/rI5gGvffKwq0cySrA3A==") : _title_test;
			}
			set
			{
				// Only letters, digits, whitespace, underscores and periods are kept, and null
				// becomes empty: "Exam #1!" is stored as "Exam 1".
				_title_test = Regex.Replace(
					string.IsNullOrEmpty(value) ? "" : value,
					@"[^a-zA-Z0-9\s_.]+",
					"",
					RegexOptions.Compiled);

			}
		}

		public bool IsReady
		{
			get { return _isEditMode; }
			set { this.SetProperty<bool>(ref this._isEditMode, value, "IsReady"); }
		}

		public bool IsLocked { get; set; }

		public bool IsHidden { get; set; }

		public bool IsArchived { get; set; }

		public int WarningMinutes { get; set; }

		public int Rank { get; set; }

		public int Score { get; set; }

		public bool IsEnabled { get; set; }

		public bool IsVisible { get; set; }

		public int DurationMinutes { get; set; }

		private bool _isEditMode = false;

		public ExamFile(string preset_fileName)
		{
			this.IsReady = true;
			this.IsLocked = false;
			this.IsArchived = false;
			this.IsHidden = false;
			this.WarningMinutes = 15;
			this.Title = "";
			this.DurationMinutes = 120;
			this.IsEnabled = true;
			this.FileName = preset_fileName;
		}

		public void Load()
		{

			try
			{
				string filePath = AppPaths.ConfFilePath(this.FileName);
				if (System.IO.File.Exists(filePath))
				{
					string file_content = System.IO.File.ReadAllText(filePath);
					ExamFile loadedSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<ExamFile>(file_content);

					this.Id = loadedSettings.Id;
					// The lookup runs only for a non-empty stored Id; with no selected course there is
					// no question to select.
					if (Guid.Empty != this.Id)
						this.SelectedQuestion = ExamViewModel.Instance.SelectedCourse?.Questions.FirstOrDefault(x => x.Id == this.Id);
					// This reads the loaded object's getter, so an empty stored title arrives as
					// the fallback text and passes through this setter's filter.
					this.Title = loadedSettings.Title;

					this.IsArchived = loadedSettings.IsArchived;
					this.IsHidden = loadedSettings.IsHidden;
					this.IsLocked = loadedSettings.IsLocked;
					this.IsReady = loadedSettings.IsReady;
					this.WarningMinutes = loadedSettings.WarningMinutes;
					this.Rank = loadedSettings.Rank;
					this.Score = loadedSettings.Score;
					this.IsEnabled = loadedSettings.IsEnabled;
					this.IsVisible = loadedSettings.IsVisible;
					this.DurationMinutes = loadedSettings.DurationMinutes;
				}
				else
				{
					this.Save();
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
			}


		}

		/*
		 * save information to file
		 * */
		public void Save()
		{
			try
			{
				string filePath = AppPaths.ConfFilePath(this.FileName);
				this.Id = this.SelectedQuestion == null ? Guid.Empty : this.SelectedQuestion.Id;

				// The old file is removed before the new JSON is written, and failures in either
				// step are swallowed.
				FileSystemHelper.DeleteFileSafely(filePath);

				string JSON = Newtonsoft.Json.JsonConvert.SerializeObject(this);
				System.IO.File.WriteAllText(filePath, JSON);
			}
			catch
			{

			}
		}
	}
}
