/*
 * Saves an exam file's settings, its selected question group with the shown group items, and the
 * selected sections as compact JSON, and restores them. SaveProgress builds a snapshot from the
 * live ExamFile and Exam, writes it to the file's configuration path, then writes a default file
 * holding only the title. LoadProgress reads the per-file snapshot back, copies its settings onto
 * the ExamFile through apply, and resets section selection and group item visibility from the
 * stored id lists; without one it takes just the title from the default file.
 */
namespace Simulator.DataClasses {
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ExamSnapshot {
        /// <summary>
        /// The short keys d0 to d17 are what is stored on disk, so renaming them makes earlier
        /// saved snapshots load with default values.
        /// </summary>
        [JsonProperty(PropertyName = "d0")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "d1")]
        public int GroupFlag { get; set; }
        [JsonProperty(PropertyName = "d2")]
        public int GroupIndex { get; set; }
        [JsonProperty(PropertyName = "d3")]
        public bool ShowHints { get; set; }
        [JsonProperty(PropertyName = "d4")]
        public bool ShowScores { get; set; }
        [JsonProperty(PropertyName = "d5")]
        public bool AllowReview { get; set; }
        [JsonProperty(PropertyName = "d6")]
        public bool Shuffle { get; set; }
        [JsonProperty(PropertyName = "d7")]
        public int PassMark { get; set; }
        [JsonProperty(PropertyName = "d10")]
        public Guid GroupId { get; set; }
        [JsonProperty(PropertyName = "d8")]
        public List<int> SectionNumbers { get; set; } = new List<int>();
        [JsonProperty(PropertyName = "d9")]
        public List<int> ItemNumbers { get; set; } = new List<int>();
        [JsonProperty(PropertyName = "d11")]
        public List<Guid> SelectedIds { get; set; } = new List<Guid>();
        [JsonProperty(PropertyName = "d12")]
        public List<Guid> SelectedGroupItemIds { get; set; } = new List<Guid>();
        /// <summary>
        /// When a key is missing from the JSON, the deserialized snapshot keeps these initializer
        /// values, for example a duration of 120 minutes.
        /// </summary>
        [JsonProperty(PropertyName = "d13")]
        public int Retries { get; set; } = 0;
        [JsonProperty(PropertyName = "d14")]
        public int MaxAttempts { get; set; } = 0;
        [JsonProperty(PropertyName = "d15")]
        public bool IsLocked { get; set; } = false;
        [JsonProperty(PropertyName = "d16")]
        public bool IsArchived { get; set; } = false;
        [JsonProperty(PropertyName = "d17")]
        public int DurationMinutes { get; set; } = 120;

        public ExamSnapshot() {
        }
        /// <summary>
        /// Each ExamFile setting is copied to one snapshot field, and apply writes them back
        /// through the same pairings, so a change to one list must be mirrored in the other.
        /// </summary>
        public ExamSnapshot(ExamFile examFile, Exam exam) {
            ShowHints = examFile.IsReady;
            ShowScores = examFile.IsLocked;
            AllowReview = examFile.IsHidden;
            Title = examFile.Title;
            Shuffle = examFile.IsArchived;
            PassMark = examFile.WarningMinutes;
            Retries = examFile.Rank;
            MaxAttempts = examFile.Score;
            IsLocked = examFile.IsEnabled;
            IsArchived = examFile.IsVisible;
            DurationMinutes = examFile.DurationMinutes;



            // With no selected question, GroupId stays Guid.Empty and the item list stays empty;
            // apply turns Guid.Empty back into a null selection.
            if (examFile.SelectedQuestion == null) {
                GroupFlag = 0;
            }
            else {
                GroupFlag = 1;
                GroupId = examFile.SelectedQuestion.Id;
                // Items are enumerated as object and cast to QuestionGroup, and only shown groups
                // have their ids recorded.
                foreach (object item in examFile.SelectedQuestion.Items)
                    if (((QuestionGroup)item).IsShown)
                        SelectedGroupItemIds.Add(((QuestionGroup)item).Id);
            }
            // Only selected attachments are listed; on load every section not in this list is
            // deselected.
            SelectedIds = exam.Attachments.Where(x => x.IsSelected).Select(x => x.Id).ToList();
        }


        public string ToJson() {
            return JsonConvert.SerializeObject(this);
        }


        /// <summary>
        /// Looks the stored group up by id in exam.Questions; if no question has that id, the
        /// selection becomes null.
        /// </summary>
        public void apply(ExamFile examFile, Exam exam) {
            examFile.IsReady= ShowHints;
           examFile.IsLocked=  ShowScores;
            examFile.IsHidden= AllowReview;
            examFile.Title=Title;
          examFile.WarningMinutes=  PassMark;
           examFile.IsArchived = Shuffle;
            examFile.Rank=Retries;
            examFile.Score = MaxAttempts;
            examFile.IsEnabled= IsLocked;
            examFile.IsVisible= IsArchived;
            examFile.DurationMinutes=DurationMinutes;

            if (Guid.Empty == GroupId)
                examFile.SelectedQuestion = null;
            else
                examFile.SelectedQuestion = exam.Questions.FirstOrDefault(x => x.Id == GroupId);
        }

        public void LoadProgress(ExamFile examFile, ExamViewModel viewModel) {
            // Any exception, such as from a missing or malformed file, is swallowed, leaving
            // whatever was applied before the failure in place.
            try {
                string filePath = Simulator.ServiceClasses.AppPaths.ConfFilePath(examFile.FileName);
                // A per-file snapshot restores everything; otherwise the default file supplies
                // only the title.
                if (System.IO.File.Exists(filePath)) {
                    string json = System.IO.File.ReadAllText(filePath);
                    Simulator.DataClasses.ExamSnapshot snapshot = Newtonsoft.Json.JsonConvert.DeserializeObject<Simulator.DataClasses.ExamSnapshot>(json);
                    snapshot.apply(examFile, viewModel.SelectedCourse);
                    foreach (Simulator.DataClasses.ExamSection section in viewModel.SelectedCourse.Attachments) {
                        if (snapshot.SelectedIds.Contains(section.Id))
                            section.IsSelected = true;
                        else
                            section.IsSelected = false;
                    }
                    // Group items under the view model's selected question are shown only when
                    // their id was saved.
                    if (viewModel.Config.SelectedQuestion != null) {
                        foreach (Simulator.DataClasses.QuestionGroup group in viewModel.Config.SelectedQuestion.Items) {
                            if (snapshot.SelectedGroupItemIds.Contains(group.Id))
                                group.IsShown = true;
                            else
                                group.IsShown = false;
                        }
                    }

                }
                else {
                    filePath = Simulator.ServiceClasses.AppPaths.ConfFilePath("default");
                    if (System.IO.File.Exists(filePath)) {
                        string json = System.IO.File.ReadAllText(filePath);
                        Simulator.DataClasses.ExamSnapshot snapshot = Newtonsoft.Json.JsonConvert.DeserializeObject<Simulator.DataClasses.ExamSnapshot>(json);
                        examFile.Title = snapshot.Title;
                    }
                }
            }
            catch {
            }
        }



        public void SaveProgress(ExamFile examFile, Exam exam) {
            // Failures while deleting or writing are swallowed, so a caller gets no sign that
            // nothing was saved.
            try {
                string filePath = Simulator.ServiceClasses.AppPaths.ConfFilePath(examFile.FileName);
                this.GroupId=examFile.SelectedQuestion == null ? Guid.Empty : examFile.SelectedQuestion.Id;
                Simulator.DataClasses.ExamSnapshot snapshot = new Simulator.DataClasses.ExamSnapshot(examFile, exam);
                Simulator.ServiceClasses.FileSystemHelper.DeleteFileSafely(filePath);
                System.IO.File.WriteAllText(filePath, snapshot.ToJson());
                filePath = Simulator.ServiceClasses.AppPaths.ConfFilePath("default");
                // The default file holds a fresh snapshot with only Title set, so its other keys
                // carry the initializer values.
                snapshot = new Simulator.DataClasses.ExamSnapshot();
                snapshot.Title = examFile.Title;
                System.IO.File.WriteAllText(filePath, Newtonsoft.Json.JsonConvert.SerializeObject(snapshot));
                snapshot = null;
            }
            catch {
            }
        }

    }
}
