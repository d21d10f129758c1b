/*
 * Imports an exam file on a background worker. It reads length-prefixed strings from the extracted
 * file, starting at byte 321, decodes them from Base64 JSON into an exam document, and loads
 * embedded pictures into the shared image store on the UI thread. From these it builds an Exam of
 * assessments, testlets and questions, rewriting image placeholders in the text to the stored
 * image keys once every image has been read. The active book record is then saved by file hash,
 * and progress feeds the import panel's bar. The completion handler shows the exam or an error,
 * while ReadSummary reads only the leading header fields.
 */
using Newtonsoft.Json;
using Simulator.Controls;
using Simulator.DataClass.File_Formats.Version6;
using Simulator.DataClasses;
using Simulator.Repos;
using Simulator.ServiceClasses;
using Simulator.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Simulator.DataClass.File_Formats.Version6
{
    public class FileImporter : DataClasses.File_Formats.FileFormatBase
    {
        private static string _L(string _l) { return _l; }
        /// <summary>
        /// Hooks the three worker handlers before RunWorkerAsync so that no progress or completion
        /// event is missed; the import itself runs in Worker_DoWork on a pool thread.
        /// </summary>
        public void StartImport()
        {
            System.ComponentModel.BackgroundWorker _bw = new System.ComponentModel.BackgroundWorker();
            _bw.DoWork += Worker_DoWork;
            _bw.ProgressChanged += Worker_ProgressChanged;
            _bw.RunWorkerCompleted += Worker_RunWorkerCompleted;
            _bw.WorkerReportsProgress = _bw.WorkerSupportsCancellation = true;
            _bw.RunWorkerAsync(ExtractedFilePath);
        }

        private void Worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

            System.ComponentModel.BackgroundWorker _worker = sender as System.ComponentModel.BackgroundWorker;
            ExamDocumentV6 document = new ExamDocumentV6();
            Exam exam = new Exam();
            List<ImageResource> images = new List<ImageResource>();
            // The image store is cleared first, so the keys added below belong only to this
            // import.
            DataClasses.ImageStore.clear();
            App Current = (App)Application.Current;
            document.Registry.Initialize(ActiveBook.RecordId);
            int _filepos = 0;
            int _step = 0;
            using (System.IO.FileStream file = new System.IO.FileStream(ExtractedFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                // Both readers seek to the same offset and read the same leading strings in the
                // same order; the reads are strictly sequential, so reordering or dropping any
                // read shifts every later one.
                file.Seek(321, System.IO.SeekOrigin.Begin);
                string _jsonProj = ServiceClasses.BinaryFileHelper.ReadPrefixedString(file);
                string _jsonTest = ServiceClasses.BinaryFileHelper.ReadPrefixedString(file);
                // The first two strings hold, as text, the question count and the image count;
                // they size both read loops and the progress total.
                int _totalTest = ServiceClasses.ValueConverter.StringToInt(_jsonProj);
                int _totalParticipants = ServiceClasses.ValueConverter.StringToInt(_jsonTest);

                string _jsonParams = ServiceClasses.BinaryFileHelper.ReadPrefixedString(file);
                string _jsonLst = ServiceClasses.BinaryFileHelper.ReadPrefixedString(file);
                string _jsonLst2 = ServiceClasses.BinaryFileHelper.ReadPrefixedString(file);
                document.TestInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<ExamInfo>(ServiceClasses.ValueConverter.Base64ToUtf8(_jsonParams));
                document.Exams = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CaseStudyRecord>>(ServiceClasses.ValueConverter.Base64ToUtf8(_jsonLst));
                document.Sections = Newtonsoft.Json.JsonConvert.DeserializeObject<List<QuestionSection>>(ServiceClasses.ValueConverter.Base64ToUtf8(_jsonLst2));
                ActiveBook.ExamCount = document.Exams.Count;
                ActiveBook.QuestionCount = _totalTest;
                // The progress total is two steps per question (one while reading it, one in the
                // case-study pass below) plus one per image; for example, 10 questions and 3
                // images give 23 steps.
                _step += _totalTest * 2;
                _step += _totalParticipants;
                for (int x = 0; x < _totalTest; x++)
                {
                    _worker.ReportProgress(DocumentLoader.ComputePercent(_step, _filepos++));
                    string _jsonTest2 = ServiceClasses.BinaryFileHelper.ReadPrefixedString(file);
                    string _tmpJsonTest2 = ServiceClasses.ValueConverter.Base64ToUtf8(_jsonTest2);
                    ExamQuestion mt = Newtonsoft.Json.JsonConvert.DeserializeObject<ExamQuestion>(_tmpJsonTest2);
                    mt.TrimCaseStudy();
                    // Each exhibit is decoded through Dispatcher.Invoke because a WPF BitmapImage
                    // is bound to the thread that creates it; the store key is appended to
                    // ReferenceKeys in exhibit order.
                    foreach (string _picBase64 in mt.Exhibits)
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            BitmapImage bi = ServiceClasses.ValueConverter.Base64ToBitmap(_picBase64);
                            Guid imgid = DataClasses.ImageStore.Add(bi);
                            mt.ReferenceKeys.Add(imgid);
                        });

                    // A question's section is swapped for the matching instance from the
                    // document's section list, so questions share those objects; with no Id match
                    // the deserialized section stays, and with no section the first listed one is
                    // used if any exist.
                    if (mt.Section != null)
                    {
                        int sectionId = mt.Section.Id;
                        foreach (QuestionSection sc in document.Sections)
                        {
                            if (sc.Id == sectionId)
                            {
                                mt.Section = sc;
                                break;
                            }
                        }
                    }
                    else if (document.Sections != null && 0 < document.Sections.Count)
                        mt.Section = document.Sections.First();
                    document.Items.Add(mt);
                }
                // Image records follow all questions in the stream; FilePath is passed to
                // Base64ToBitmap as encoded image data, and Key is overwritten with the new store
                // key.
                for (int y = 0; y < _totalParticipants; y++)
                {
                    string _jsonPic = ServiceClasses.BinaryFileHelper.ReadPrefixedString(file);
                    ImageResource scr = Newtonsoft.Json.JsonConvert.DeserializeObject<ImageResource>(ServiceClasses.ValueConverter.Base64ToUtf8(_jsonPic));
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        BitmapImage bi = ServiceClasses.ValueConverter.Base64ToBitmap(scr.FilePath);
                        scr.Key = DataClasses.ImageStore.Add(bi);
                        images.Add(scr);
                    });
                    _worker.ReportProgress(DocumentLoader.ComputePercent(_step, _filepos++));
                }
            }
            // Placeholders can only be rewritten after every image is stored, since the keys do
            // not exist earlier; an image named logo turns "[@_logo_@]" into "[@_img_" plus its
            // Guid plus "_@]".
            foreach (ImageResource pic in images)
                document.TestInfo.Description = document.TestInfo.Description.Replace("[@_" + pic.Name + "_@]", "[@_img_" + pic.Key + "_@]");
            exam = document.ToTestInfoModel();
            exam.Attachments = document.BuildPageList(document.Registry);
            #region TestLetLogoAndBg
            // An exception while building case studies and testlets fails the import.
            {
                // Each case-study record becomes one Assessment in exam.Questions; its questions
                // go either straight into it or into a testlet that is attached to it.
                foreach (CaseStudyRecord tl in document.Exams)
                {
                    foreach (ImageResource pic in images)
                        tl.CaseStudyText = tl.CaseStudyText.Replace("[@_" + pic.Name + "_@]", "[@_img_" + pic.Key + "_@]");

                    Assessment tc = tl.ToModel(document.Registry);
                    object _o = null;

                    // A testlet is built when the case-study text has visible content once HTML is
                    // stripped and trimmed, or when any question of this record has a non-empty
                    // cleaned case study; otherwise the assessment holds its questions directly.
                    if (!string.IsNullOrEmpty(ServiceClasses.StringHelpers.StripHtml(tl.CaseStudyText).Trim()) || document.Items.Where(x => x.ExamId == tl.Id && !string.IsNullOrEmpty(x.CleanCaseStudy)).Count() != 0)
                    {
                        // Title numbering follows the assessment's current item count, so an
                        // assessment with no items yet yields "Testlet 1".
                        ContentGroup _dexTest = new ContentGroup()
                        {
                            Id = Guid.NewGuid(),
                            Title = "Testlet " + (tc.Items.Count + 1),
                            Content = tl.CaseStudyText,
                            Weight = 20
                        };
                        foreach (ImageResource pic in images)
                            _dexTest.Content = _dexTest.Content.Replace("[@_" + pic.Name + "_@]", "[@_img_" + pic.Key + "_@]");

                        foreach (int i in tl.QuestionIds)
                        {
                            ExamQuestion mt = document.Items.FirstOrDefault(x => x.Id == i);
                            if (mt != null)
                            {
                                foreach (ImageResource pic in images)
                                    mt.CaseStudy = mt.CaseStudy.Replace("[@_" + pic.Name + "_@]", "[@_img_" + pic.Key + "_@]");

                                if (!string.IsNullOrEmpty(mt.CleanCaseStudy))
                                {
                                    // Level takes the page count before the add, so pages are
                                    // numbered 0, 1, 2 in question-id order.
                                    ContentNode page = new ContentNode()
                                    {
                                        Content = mt.CaseStudy,
                                        Level = _dexTest.Items.Count,
                                        Title = mt.Name,
                                        Kind = ContentNode.CaseType.Page
                                    };
                                    _dexTest.Items.Add(page);
                                }
                            }
                        }
                        _o = _dexTest;
                    }
                    else
                        _o = tc;
                    #region Test Scenario -----------------------------------------
                    // Second pass over the same ids: the question texts, explanation, case study
                    // and every answer get their placeholders rewritten before the question is
                    // converted to its model.
                    foreach (int i in tl.QuestionIds)
                    {
                        ExamQuestion mt = document.Items.FirstOrDefault(x => x.Id == i);
                        if (mt != null)
                        {
                            foreach (ImageResource pic in images)
                            {
                                mt.Text = mt.Text.Replace("[@_" + pic.Name + "_@]", "[@_img_" + pic.Key + "_@]");
                                mt.Explanation = mt.Explanation.Replace("[@_" + pic.Name + "_@]", "[@_img_" + pic.Key + "_@]");
                                mt.CaseStudy = mt.CaseStudy.Replace("[@_" + pic.Name + "_@]", "[@_img_" + pic.Key + "_@]");
                                foreach (AnswerFile sp in mt.Answers)
                                {
                                    sp.Text = sp.Text.Replace("[@_" + pic.Name + "_@]", "[@_img_" + pic.Key + "_@]");
                                }
                            }
                            Question st = mt.ToModel(document.Registry);
                            st.ExamId = tc.Id;
                            // Questions placed in a testlet also carry the testlet's Id, and all
                            // of them carry the assessment's Id.
                            if (_o is ContentGroup)
                                st.TestletId = (_o as ContentGroup).Id;
                            // This reads mt.Section.Id without a null check, so a question still
                            // without a section (no sections in the file) throws here and fails the
                            // import.
                            QuestionSection ch = document.Sections.FirstOrDefault(x => x.Id == mt.Section.Id);
                            if (ch != null)
                                st.Section = ch.ToModel();
                            // The question goes to whichever container was chosen above, so each
                            // question appears in exactly one of them.
                            if (_o is Assessment)
                                (_o as Assessment).Questions.Add(st);
                            else if (_o is ContentGroup)
                                (_o as ContentGroup).Answers.Add(st);
                        }
                        // Progress advances once per listed id, even when no question matches it.
                        _worker.ReportProgress(DocumentLoader.ComputePercent(_step, _filepos++));
                    }
                    // The testlet is attached only after it holds all of its questions.
                    if (_o is ContentGroup)
                        tc.Items.Add(_o as ContentGroup);
                    #endregion
                    exam.Questions.Add(tc);
                }
            }
            #endregion
            ActiveBook.UpdatedAt = DateTime.Now;
            ActiveBook.ExamNumber = document.TestInfo.Number;
            ActiveBook.ExamName = document.TestInfo.Name;
            // The async repository calls are waited on synchronously on this worker thread; a
            // record found by the file hash is updated, otherwise the active book is inserted.
            ServiceRecord prjPrev = Repos.ProjectRepository.GetByHashAsync(ActiveBook.FileHash).Result;
            if (prjPrev == null)
                Repos.ProjectRepository.InsertAsync(ActiveBook).Wait();
            else
                Repos.ProjectRepository.UpdateAsync(ActiveBook).Wait();
            ServiceClasses.PlaceholderData.SaveBindings(document.Registry.Records);
            // The Finish code tells the progress handler to leave the bar unchanged; the exam is
            // returned through e.Result to the completion handler.
            _worker.ReportProgress((int)(ProgressCode.Finish));
            e.Result = exam;
        }
        /// <summary>
        /// Reads only the header counts, exam info and case-study list for a summary; it skips
        /// questions and images and touches neither the image store nor the repository.
        /// </summary>
        internal ScoreEntry ReadSummary()
        {
            ScoreEntry rt = null;
            App Current = (App)Application.Current;
            using (System.IO.FileStream file = new System.IO.FileStream(ExtractedFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                file.Seek(321, System.IO.SeekOrigin.Begin);
                string _jsonProj = ServiceClasses.BinaryFileHelper.ReadPrefixedString(file);
                string _jsonTest = ServiceClasses.BinaryFileHelper.ReadPrefixedString(file);
                int _totalTest = ServiceClasses.ValueConverter.StringToInt(_jsonProj);
                int _totalParticipants = ServiceClasses.ValueConverter.StringToInt(_jsonTest);

                string _jsonParams = ServiceClasses.BinaryFileHelper.ReadPrefixedString(file);
                string _jsonLst = ServiceClasses.BinaryFileHelper.ReadPrefixedString(file);
                string _jsonLst2 = ServiceClasses.BinaryFileHelper.ReadPrefixedString(file);
                ExamInfo info = Newtonsoft.Json.JsonConvert.DeserializeObject<ExamInfo>(ServiceClasses.ValueConverter.Base64ToUtf8(_jsonParams));
                List<CaseStudyRecord> caseStudies = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CaseStudyRecord>>(ServiceClasses.ValueConverter.Base64ToUtf8(_jsonLst));
                rt = new ScoreEntry();
                rt.ExamNumber = info.Number;
                rt.ExamName = info.Name;
                rt.QuestionCount = _totalTest;
                rt.ExamCount = caseStudies.Count();
            }
            return rt;
        }

        /// <summary>
        /// Negative codes are handled before the percentage branch; for a value in 0–100 the fill
        /// is that share of the track, so a 400-pixel track at 25 gives a 100-pixel fill.
        /// </summary>
        private void Worker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if ((int)ProgressCode.Start == e.ProgressPercentage)
                ImportPanel.LoadingOverlay.ProgressFill.Width = 0;
            else
            if ((int)ProgressCode.Finish == e.ProgressPercentage)
            {
                return;
            }
            else
                ImportPanel.LoadingOverlay.ProgressFill.Width =
                    ImportPanel.LoadingOverlay.ProgressTrack.ActualWidth * e.ProgressPercentage / 100;
        }

        /// <summary>
        /// An exception thrown in Worker_DoWork arrives here as e.Error, so every failed import
        /// ends in the message box and CancelLoading rather than a crash.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            App Current = (App)Application.Current;
            if (e.Cancelled || e.Error != null)
            {
                MessageBox.Show(Properties.Resources.TextFailedToLoadFile +
                    DataClasses.ExamViewModel.Instance.FilePath,
                    Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Hand);
                ImportPanel.CancelLoading();
            }
            else
            {
                // SelectedCourse passes through null before the new exam is assigned, so each load
                // changes the value even when the result is the same object.
                DataClasses.ExamViewModel.Instance.SelectedCourse = null;
                DataClasses.ExamViewModel.Instance.SelectedCourse = e.Result as Exam;
                DataClasses.ExamViewModel.Instance.Config = new ExamFile(System.IO.Path.GetFileName(DataClasses.ExamViewModel.Instance.FileHash));
                ImportPanel.ShowLoadedExam();
            }
        }

        /// <summary>
        /// The codes are negative so they cannot collide with percentages from 0 to 100 sent
        /// through the same ReportProgress channel.
        /// </summary>
        private enum ProgressCode : int
        {
            Start = -100,
            Finish = -200,
            ChangeStep = -300,
            UnknownError = -400,
            NoMemory = -500,
        }
    }
}
