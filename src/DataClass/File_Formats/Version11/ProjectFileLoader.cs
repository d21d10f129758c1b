/*
 * Loads a binary project file in the background and builds an Exam model from it. StartLoad runs
 * Worker_DoWork on a BackgroundWorker, which reads the file in a fixed order: header strings
 * holding counts and Base64 JSON lists, then image records, then one record per entry. It then
 * links the entries to sections and groups by Guid. Progress values go to Worker_ProgressChanged,
 * which sizes a progress bar, and the finished Exam reaches Worker_RunWorkerCompleted through
 * e.Result, which hands it to ExamViewModel.Instance. ReadProjectSummary reads only the first part
 * of the same header, and both readers delete the extracted file after a completed read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;

using Simulator.DataClasses;
using Simulator.DataClass.File_Formats.Version11;
using Simulator.DataClasses.File_Formats;
using Simulator.ServiceClasses;
using Simulator.Repos;

namespace Simulator.DataClass.File_Formats.Version11
{
    public class ProjectFileLoader : FileFormatBase
    {
        /// <summary>
        /// Call this on the UI thread: BackgroundWorker raises ProgressChanged and
        /// RunWorkerCompleted on the synchronization context captured at RunWorkerAsync, and both
        /// handlers touch UI elements.
        /// </summary>
        public void StartLoad()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += Worker_DoWork;
            worker.ProgressChanged += Worker_ProgressChanged;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;

            // Cancellation is not requested through CancelAsync; DoWork sets e.Cancel itself, and
            // this makes e.Cancelled true in Worker_RunWorkerCompleted.
            worker.WorkerReportsProgress = worker.WorkerSupportsCancellation = true;

            worker.RunWorkerAsync(ExtractedFilePath);
        }

        /// <summary>
        /// Runs on the worker thread. The stream position carries over from each read to the next,
        /// so the order of the ReadPrefixedString and ReadImage calls must match the file layout
        /// exactly. Moving one read shifts every read after it.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            ExamDocument document = new ExamDocument();
            Exam evaluation = new Exam();

            // Removes images left from any earlier load before this file's images are added under
            // their Guids.
            ImageStore.clear();

            // level1 is the total number of expected progress steps and level2 is the running step
            // count passed to ComputePercent.
            int level1 = 0;
            int level2 = 0;

            using (FileStream fs = new FileStream(ExtractedFilePath, FileMode.Open, FileAccess.ReadWrite))
            {
                // Locks the whole byte range against writes from other processes while it is read.
                fs.Lock(0, fs.Length);

                // The header strings start at this fixed offset, and the bytes before it are not
                // read here.
                fs.Seek(953, SeekOrigin.Begin);

                // The first two strings are only used for the LoadExamAsync call below. The next
                // two are decimal counts of entry records and image records.
                string instituteURL = BinaryFileHelper.ReadPrefixedString(fs);
                string instituteFile = BinaryFileHelper.ReadPrefixedString(fs);
                string entryValue = BinaryFileHelper.ReadPrefixedString(fs);
                int entryCoundValue = ValueConverter.StringToInt(entryValue);
                string examValue = BinaryFileHelper.ReadPrefixedString(fs);
                int examCountValue = ValueConverter.StringToInt(examValue);
                string settings = BinaryFileHelper.ReadPrefixedString(fs);
                // The settings and the four lists that follow are each Base64 text that wraps
                // UTF-8 JSON, and they are decoded in this order.
                document.TestInfo = JsonConvert.DeserializeObject<ItemDetails>(ValueConverter.Base64ToUtf8(settings));
                string examResultsTemp = BinaryFileHelper.ReadPrefixedString(fs);
                document.Exams = JsonConvert.DeserializeObject<ObservableCollection<SceneEntry>>(ValueConverter.Base64ToUtf8(examResultsTemp));
                string sectionTemp = BinaryFileHelper.ReadPrefixedString(fs);
                document.Sections = JsonConvert.DeserializeObject<ObservableCollection<ReferenceLink>>(ValueConverter.Base64ToUtf8(sectionTemp));
                string examsTemp = BinaryFileHelper.ReadPrefixedString(fs);
                document.Questions = JsonConvert.DeserializeObject<ObservableCollection<SectionNode>>(ValueConverter.Base64ToUtf8(examsTemp));
                string prinEntryTemp = BinaryFileHelper.ReadPrefixedString(fs);
                document.Annotations = JsonConvert.DeserializeObject<ObservableCollection<FolderEntry>>(ValueConverter.Base64ToUtf8(prinEntryTemp));

                KeyPair institute = null;

                // LoadExamAsync is only called when RefreshLicense returns true and instituteURL
                // differs from the DecryptAes result. In every other case institute stays null and
                // the fixed key pair below is used.
                if (ExamViewModel.Instance.RefreshLicense())
                {
                    if (StringHelpers.DecryptAes("57Df3DQhOLBItdA2ZWNqDO==") != instituteURL)
                    {
                        institute = ExamFileLoader.LoadExamAsync(instituteURL, instituteFile, true).Result;

                        if (institute == null)
                        {
                            // If the user confirms cancelling, the return leaves the using block,
                            // so the extracted file is not deleted and RunWorkerCompleted takes
                            // its failure branch.
                            e.Cancel = DialogService.ConfirmDemoCancel(worker);

                            if (e.Cancel)
                            {
                                worker.ReportProgress((int)ProgressSignal.Finish);
                                return;
                            }
                        }
                    }
                }
                
                // The PrivateKey set here is the one passed to AbsDiffCharCodes for entries that
                // are not plain Base64.
                if (institute != null)
                {
                    evaluation.SecondaryApiKey.PublicKey = institute.PublicKey;
                    evaluation.SecondaryApiKey.PrivateKey = institute.PrivateKey;
                }
                else
                {
                    evaluation.SecondaryApiKey.PublicKey = StringHelpers.DecryptAes("57Df3DQhOLBItdA2ZWNqDO==");
                    evaluation.SecondaryApiKey.PrivateKey = StringHelpers.DecryptAes("57Df3DQhOLBItdA2ZWNqDO==");
                }

                // ExamCount comes from the deserialized list, but QuestionCount comes from the
                // header count, which still includes entries that are skipped later.
                ActiveBook.ExamCount = document.Exams.Count;
                ActiveBook.QuestionCount = entryCoundValue;

                // Two steps are budgeted per entry, one for the reading loop and one for the
                // linking loops, plus one per image. For example, 10 entries and 3 images give
                // level1 = 23. The linking loops report once per related Guid, so the final level2
                // can differ from level1.
                level1 += entryCoundValue * 2;
                level1 += examCountValue;

                for (int i = 0; i < examCountValue; i++)
                {
                    try
                    {
                        string guid = BinaryFileHelper.ReadPrefixedString(fs);
                        object bmp = new object();
                        // Dispatcher.Invoke runs ReadImage on the UI thread and blocks until it
                        // returns, so the BitmapImage is created there and the stream position
                        // stays in sequence. The image comes back through the captured bmp
                        // variable, and res is not used.
                        Application.Current.Dispatcher.Invoke(new Action<object>((res) =>
                        {
                            bmp = BinaryFileHelper.ReadImage(fs);
                        }), bmp);

                        // If the Guid or the image read throws, that record is dropped, but
                        // progress still advances below.
                        ImageStore.Add(bmp as BitmapImage, new Guid(guid));
                    }
                    catch { }

                    // The post-increment passes the current count and then advances it, so the
                    // first report uses 0.
                    worker.ReportProgress(DocumentLoader.ComputePercent(level1, level2++));
                }

                for (int i = 0; i < entryCoundValue; i++)
                {
                    worker.ReportProgress(DocumentLoader.ComputePercent(level1, level2++));
                    string secResult = BinaryFileHelper.ReadPrefixedString(fs);
                    string decrypt = "";

                    bool tryAgaing = false;
                    
                    // Each entry is first decoded as plain Base64. Only if that throws is the text
                    // transformed with AbsDiffCharCodes and decoded again, and an entry that fails
                    // both attempts is skipped.
                    try
                    {
                        decrypt = ValueConverter.Base64ToUtf8(secResult);
                    }
                    catch
                    {
                        tryAgaing = true;
                    }

                    if (tryAgaing)
                    {
                        try
                        {
                            string decryptResult = StringHelpers.AbsDiffCharCodes(evaluation.SecondaryApiKey.PrivateKey, secResult);
                            decrypt = ValueConverter.Base64ToUtf8(decryptResult);
                        }
                        catch
                        {
                            continue;
                        }
                    }

                    ArticleDocument sectionResult = null;
                    // A JSON failure or an exception from StripDividers drops the entry without
                    // stopping the loop.
                    try
                    {
                        sectionResult = JsonConvert.DeserializeObject<ArticleDocument>(decrypt);
                        sectionResult.StripDividers();
                    }
                    catch
                    {
                        continue;
                    }

                    if (sectionResult != null)
                        document.Items.Add(sectionResult);
                }
            }

            // Deletion happens after the using block, once the stream and its lock are released.
            File.Delete(ExtractedFilePath);

            // This sets the process-wide current directory, which affects relative paths on every
            // thread.
            Directory.SetCurrentDirectory(WorkingDirectory);

            // The model is rebuilt here and keeps the SecondaryApiKey that decoded the entries in
            // the loop.
            KeyPair secondaryKeys = evaluation.SecondaryApiKey;
            evaluation = document.ToTestInfoModel();
            evaluation.SecondaryApiKey = secondaryKeys;
            // Attachments starts from BuildPageList. GetSectionAsync adds missing sections and
            // counts their uses, and RemoveUnusedSectionsAsync later drops the sections that are
            // never used.
            evaluation.Format = ActivationState.Inactive;
            evaluation.Attachments = document.BuildPageList();

            List<ContentGroup> entries = new List<ContentGroup>();
            List<QuestionGroup> examGroups = new List<QuestionGroup>();

            // The converted records receive the questions, while document.Questions and
            // document.Annotations are still used to look up each group's RelatedIds by Guid.
            foreach (SectionNode exam in document.Questions)
                entries.Add(exam.ToRecord());


            foreach (FolderEntry exam in document.Annotations)
                examGroups.Add(exam.ToRecord());

            // Each child Guid is first matched against the converted SectionNode records. If it is
            // not found there, it is handled as a FolderEntry group instead.
            foreach (var prin in document.Exams)
            {
                Assessment printEntry = prin.ToRecord();

                foreach (Guid examGuid in prin.ChildIds)
                {
                    ContentGroup entry = entries.FirstOrDefault(x => x.Id == examGuid);

                    if (entry != null)
                    {
                        SectionNode examEntry = document.Questions.FirstOrDefault(x => x.Id == examGuid);

                        if (examEntry != null)
                        {
                            foreach (Guid sectionGuid in examEntry.RelatedIds)
                            {
                                ArticleDocument section = document.Items.FirstOrDefault(x => x.Id == sectionGuid);

                                if (section != null)
                                {
                                    Question secR = ConvertArticleAsync(evaluation, document, section).Result;
                                    if (secR != null)
                                    {
                                        entry.Answers.Add(secR);
                                        // TestletId ties a question to its content group and
                                        // ExamId ties it to the enclosing Assessment.
                                        secR.TestletId = entry.Id;
                                        secR.ExamId = printEntry.Id;
                                    }
                                }

                                worker.ReportProgress(DocumentLoader.ComputePercent(level1, level2++));
                            }
                        }

                        // A group with no converted questions is not added to the assessment.
                        if (0 < entry.Answers.Count)
                        {
                            printEntry.Items.Add(entry);
                        }
                    }
                    else
                    {
                        // Questions in a QuestionGroup receive only ExamId and no TestletId.
                        FolderEntry examEntry = document.Annotations.FirstOrDefault(x => x.Id == examGuid);
                        QuestionGroup examGroup = examGroups.FirstOrDefault(x => x.Id == examGuid);

                        foreach (Guid sectionGuid in examEntry.RelatedIds)
                        {
                            ArticleDocument section = document.Items.FirstOrDefault(x => x.Id == sectionGuid);

                            if (section != null)
                            {
                                Question secR = ConvertArticleAsync(evaluation, document, section).Result;
                                if (secR != null)
                                {
                                    examGroup.Answers.Add(secR);
                                    secR.ExamId = printEntry.Id;
                                }
                            }
                            worker.ReportProgress(DocumentLoader.ComputePercent(level1, level2++));
                        }

                        if (0 < examGroup.Answers.Count)
                        {
                            printEntry.Items.Add(examGroup);
                        }
                    }
                }

                // Questions listed directly on the exam go into printEntry.Questions instead of
                // into a group.
                foreach (Guid sectionGuid in prin.RelatedIds)
                {
                    ArticleDocument section = document.FindItemById(sectionGuid);

                    if (section != null)
                    {
                        Question secR = ConvertArticleAsync(evaluation, document, section).Result;

                        if (secR != null)
                        {
                            printEntry.Questions.Add(secR);
                            secR.ExamId = printEntry.Id;
                        }
                    }

                    worker.ReportProgress(DocumentLoader.ComputePercent(level1, level2++));
                }

                evaluation.Questions.Add(printEntry);
            }

            // Wait blocks this thread until pruning ends, so e.Result carries the pruned
            // Attachments list.
            RemoveUnusedSectionsAsync(evaluation).Wait();

            ActiveBook.UpdatedAt = DateTime.Now;
            ActiveBook.ExamNumber = document.TestInfo.Description;
            ActiveBook.ExamName = document.TestInfo.Title;

            // ActiveBook is matched by FileHash: it is inserted when no record exists and updated
            // otherwise.
            Simulator.DataClasses.ServiceRecord iDResult = Simulator.Repos.ProjectRepository.GetByHashAsync(ActiveBook.FileHash).Result;

            if (iDResult == null)
                Simulator.Repos.ProjectRepository.InsertAsync(ActiveBook).Wait();
            else
                Simulator.Repos.ProjectRepository.UpdateAsync(ActiveBook).Wait();

            worker.ReportProgress((int)ProgressSignal.Finish);

            // Worker_RunWorkerCompleted reads this back as an Exam.
            e.Result = evaluation;
        }

        /// <summary>
        /// Walks the list backwards so that RemoveAt does not shift indexes still to be visited.
        /// For example, counters [0,2,0] remove index 2 and then index 0, leaving one section. A
        /// kept section with a blank name gets the default resource text.
        /// </summary>
        private Task RemoveUnusedSectionsAsync(Exam examResult)
        {
            return Task.Run(() =>
            {
                //einträge mit 0 prints löschen
                for (int i = examResult.Attachments.Count - 1; 0 <= i; i--)
                {
                    if (examResult.Attachments[i].Counter == 0)
                    {
                        examResult.Attachments.RemoveAt(i);
                    }
                    else if (string.IsNullOrWhiteSpace(examResult.Attachments[i].Name))
                    {
                        examResult.Attachments[i].Name = Simulator.Properties.Resources.Text_DefaultSection;
                    }
                }
            });
        }

        /// <summary>
        /// Returns null when ToRecord returns null. Otherwise it attaches the section for the
        /// article's ProjectId, and that lookup also increments the section's Counter.
        /// </summary>
        private Task<Question> ConvertArticleAsync(Exam eval, ExamDocument document, ArticleDocument examResult)
        {
            return Task.Run(() =>
            {
                Question sectionResult = examResult.ToRecord();

                if (sectionResult != null)
                {
                    sectionResult.Section = GetSectionAsync(eval, document, examResult.ProjectId).Result;
                    return sectionResult;
                }

                return null;
            });
        }

        /// <summary>
        /// A missing section is built from FindOrCreateSection and added to eval.Attachments, so
        /// later calls with the same Guid reuse it. Each call increments Counter, so Counter ends
        /// up as the number of questions that use the section. Callers wait on each result before
        /// making the next call.
        /// </summary>
        private Task<ExamSection> GetSectionAsync(Exam eval, ExamDocument document, Guid guid)
        {
            return Task.Run(() =>
            {
                ExamSection section = eval.Attachments.FirstOrDefault(x => x.Id.Equals(guid));

                if (section == null)
                {
                    ReferenceLink imSection = document.FindOrCreateSection(guid);
                    section = imSection.ToLinkData();
                    eval.Attachments.Add(section);
                }

                section.Counter++;

                return section;
            });
        }

        /// <summary>
        /// The values are negative so they cannot be mistaken for 0–100 percentages sent through
        /// ReportProgress. Worker_ProgressChanged handles only Start and Finish.
        /// </summary>
        private enum ProgressSignal
        {
            Start = -100,
            Finish = -200,
            ChangeStep = -300,
            UnknownError = -400,
            NoMemory = -500
        }

        /// <summary>
        /// Reads the same header layout as Worker_DoWork but stops after the exams list. It runs
        /// synchronously and deletes the file afterwards.
        /// </summary>
        internal ScoreEntry ReadProjectSummary()
        {
            ScoreEntry prin = null;

            using (FileStream fs = new FileStream(ExtractedFilePath, FileMode.Open, FileAccess.ReadWrite))
            {
                fs.Lock(0, fs.Length);

                fs.Seek(953, SeekOrigin.Begin);

                string instituteURL = BinaryFileHelper.ReadPrefixedString(fs);
                string instituteFile = BinaryFileHelper.ReadPrefixedString(fs);
                string entryValue = BinaryFileHelper.ReadPrefixedString(fs);
                int entryCoundValue = ValueConverter.StringToInt(entryValue);
                string examValue = BinaryFileHelper.ReadPrefixedString(fs);
                int examCountValue = ValueConverter.StringToInt(examValue);
                string settings = BinaryFileHelper.ReadPrefixedString(fs);
                ItemDetails res = JsonConvert.DeserializeObject<ItemDetails>(ValueConverter.Base64ToUtf8(settings));
                string examResultsTemp = BinaryFileHelper.ReadPrefixedString(fs);
                ObservableCollection<SceneEntry> examResultsTempList = JsonConvert.DeserializeObject<ObservableCollection<SceneEntry>>(ValueConverter.Base64ToUtf8(examResultsTemp));

                prin = new ScoreEntry()
                {
                    ExamNumber = res.Description,
                    ExamName = res.Title,
                    QuestionCount = entryCoundValue,
                    ExamCount = examResultsTempList.Count()
                };
            }

            File.Delete(ExtractedFilePath);

            return prin;
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Start resets the bar and Finish leaves it unchanged. Every other value is treated as
            // a percentage.
            if ((int)ProgressSignal.Start == e.ProgressPercentage)
            {
                ImportPanel.LoadingOverlay.ProgressFill.Width = 0;
                return;
            }
            else if ((int)ProgressSignal.Finish == e.ProgressPercentage)
            {
                return;
            }

            // The fill is scaled to the track's width. For example, 40 on a 300-pixel track gives
            // a 120-pixel fill.
            ImportPanel.LoadingOverlay.ProgressFill.Width = ImportPanel.LoadingOverlay.ProgressTrack.ActualWidth * e.ProgressPercentage / 100;
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Cancelled covers the ConfirmDemoCancel path, and e.Error holds any exception
            // thrown in DoWork, including from the blocking .Result and Wait calls.
            if (e.Cancelled || e.Error != null)
            {
                MessageBox.Show(Simulator.Properties.Resources.TextFailedToLoadFile + ExamViewModel.Instance.FilePath,
                                Simulator.Properties.Resources.AppName,
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                ImportPanel.CancelLoading();
            }
            else
            {
                // Clearing SelectedCourse first makes the next assignment a change away from null.
                ExamViewModel.Instance.SelectedCourse = null;
                ExamViewModel.Instance.SelectedCourse = e.Result as Exam;
                ExamViewModel.Instance.SelectedExam = ActiveBook;
                // Config is built from the file-name part of ExamViewModel.Instance.FileHash.
                ExamViewModel.Instance.Config = new ExamFile(Path.GetFileName(ExamViewModel.Instance.FileHash));
                ImportPanel.ShowLoadedExam();
            }
        }
    }
}
