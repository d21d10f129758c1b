/*
 * Loads an exam from a binary file at ExtractedFilePath into an Exam model on a background thread.
 * The file is read as length-prefixed strings from byte 951 onward: a key, a secret, question and
 * image counts, and Base64 JSON for test info, case studies and sections, followed by one record
 * per question and one per image. Bitmaps are created and stored through the UI dispatcher, and
 * image-name placeholders in texts are rewritten to the keys the image store returns. Progress
 * drives the import panel's bar, and the finished Exam goes to ExamViewModel when the worker
 * completes. ReadFileSummary reads only the header into a ScoreEntry and then deletes the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Simulator.DataClasses;
using Simulator.DataClasses.File_Formats;
using Simulator.Properties;
using Simulator.Repos;
using Simulator.ServiceClasses;
using Application = System.Windows.Application;

namespace Simulator.DataClass.File_Formats.Version7
{
    /// <summary>
    /// Both entry points read the file at ExtractedFilePath, so it must name an extracted file
    /// before either one is called.
    /// </summary>
    public class DocumentImporter : FileFormatBase
    {
        /// <summary>
        /// Runs the import on a BackgroundWorker with ExtractedFilePath as its argument. ProgressChanged and
        /// RunWorkerCompleted are raised on the thread that started it, so they can touch the UI.
        /// </summary>
        public void RunImportAsync()
        {
            var worker = new BackgroundWorker();
            worker.DoWork += ImportWorker_DoWork;
            worker.ProgressChanged += ImportWorker_ProgressChanged;
            worker.RunWorkerCompleted += ImportWorker_RunWorkerCompleted;
            worker.WorkerReportsProgress = worker.WorkerSupportsCancellation = true;
            worker.RunWorkerAsync(ExtractedFilePath);
        }
        /// <summary>
        /// Negative values keep these signals apart from real percentages (0 to 100) when
        /// ImportWorker_ProgressChanged receives them.
        /// </summary>
        enum ProgressSignal : int
        {
            Start = -100,
            Finish = -200,
            ChangeStep = -300,
            UnknownError = -400,
            NoMemory = -500
        }
        /// <summary>
        /// Runs on the worker thread. It reads the whole file into an ExamDocumentV7 inside the
        /// locked stream, then builds the Exam, saves ActiveBook and the registry records, and
        /// returns the Exam through e.Result.
        /// </summary>
        private void ImportWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var backWorker = sender as BackgroundWorker;
            var document = new ExamDocumentV7();
            var exam = new Exam();
            var images = new List<ImageFile>();
            ImageStore.clear();
            // The registry must be ready before ToModel and BuildPageList are called further down,
            // because both take it.
            document.Registry.Initialize(ActiveBook.RecordId);
            var totalSteps = 0;
            var cee = 0;
            using (FileStream rocStream =
                   new FileStream(ExtractedFilePath, FileMode.Open, FileAccess.ReadWrite))
            {
                // Locks the full current length of the file against other processes until the
                // using block disposes the stream.
                rocStream.Lock(0, rocStream.Length);
                // Each ReadPrefixedString advances the stream, so the fields below must be read in
                // exactly this order.
                rocStream.Seek(951, SeekOrigin.Begin);
                var fileKey = BinaryFileHelper.ReadPrefixedString(rocStream);
                var fileSecret = BinaryFileHelper.ReadPrefixedString(rocStream);
                var questionCountText = BinaryFileHelper.ReadPrefixedString(rocStream);
                var imageCountText = BinaryFileHelper.ReadPrefixedString(rocStream);
                var questionCount =
                    ValueConverter.StringToInt(questionCountText);
                var imageCount =
                    ValueConverter.StringToInt(imageCountText);
                var testInfoData = BinaryFileHelper.ReadPrefixedString(rocStream);
                var caseStudiesData = BinaryFileHelper.ReadPrefixedString(rocStream);
                var sectionsData = BinaryFileHelper.ReadPrefixedString(rocStream);
                // Test info, case studies and sections are each Base64 text holding UTF-8 JSON.
                document.TestInfo =
                    Newtonsoft.Json.JsonConvert.
                        DeserializeObject<ExamFile>(
                            ValueConverter.Base64ToUtf8(testInfoData));
                document.Exams =
                    Newtonsoft.Json.JsonConvert.
                        DeserializeObject<List<CaseStudyFile>>(
                            ValueConverter.Base64ToUtf8(caseStudiesData));
                document.Sections =
                    Newtonsoft.Json.JsonConvert.
                        DeserializeObject<List<SectionFile>>(
                            ValueConverter.Base64ToUtf8(sectionsData));
                ActiveBook.ExamCount = document.Exams.Count;
                ActiveBook.QuestionCount = questionCount;
                KeyPair keyPair = null;
                // A key pair is requested only when the license refresh succeeds and the file key
                // differs from the decrypted constant; in every other case keyPair stays null.
                if (ExamViewModel.Instance.RefreshLicense())
                {
                    if (StringHelpers.DecryptAes("57Gt1WIxTIIFqjV7QRRdXA==") !=
                        fileKey)
                    {
                        // Blocks the worker thread until the async load finishes, which keeps the
                        // UI thread free.
                        keyPair =
                            ExamFileLoader.LoadExamAsync(
                                fileKey,
                                fileSecret,
                                true).Result;
                        if (keyPair == null)
                        {
                            // When the user confirms, e.Cancel is set and the method returns;
                            // RunWorkerCompleted then sees Cancelled and shows the load-failure
                            // message.
                            e.Cancel = DialogService.ConfirmDemoCancel(backWorker);
                            if (e.Cancel)
                            {
                                backWorker.ReportProgress((int)ProgressSignal.Finish);
                                return;
                            }
                        }
                    }
                }

                // The chosen keys are kept on exam here and carried over after the model is
                // rebuilt further down.
                if (keyPair != null)
                {
                    exam.SecondaryApiKey.PublicKey =
                        keyPair.PublicKey;
                    exam.SecondaryApiKey.PrivateKey =
                        keyPair.PrivateKey;
                }
                else
                {
                    exam.SecondaryApiKey.PublicKey =
                        StringHelpers.DecryptAes("57Gt1WIxTIIFqjV7QRRdXA==");
                    exam.SecondaryApiKey.PrivateKey =
                        StringHelpers.DecryptAes("57Gt1WIxTIIFqjV7QRRdXA==");
                }

                // Each question counts twice (once here, once per question id in the case study
                // pass) and each image once; for example, 10 questions and 4 images give 24 steps.
                totalSteps += questionCount*2;
                totalSteps += imageCount;
                for (int index = 0;
                     index < questionCount;
                     index++)
                {
                    // Progress is reported before the record is read, so a question skipped
                    // further down still advances the counter.
                    backWorker.ReportProgress(DocumentLoader.ComputePercent(totalSteps, cee++));
                    // The record is read before any continue, so the stream stays on the next
                    // record even when this one is dropped.
                    var rawQuestion =
                        BinaryFileHelper.ReadPrefixedString(rocStream);
                    string questionJson = "";
                    var needsDecryption = false;
                    // A plain Base64 decode is tried first; only when it throws is the record
                    // treated as encoded with the private key.
                    try
                    {
                        questionJson =
                            ValueConverter.Base64ToUtf8(rawQuestion);
                    }
                    catch
                    {
                        needsDecryption = true;
                    }

                    if (needsDecryption)
                    {
                        try
                        {
                            // If keyPair is null, reading PrivateKey throws, the catch runs, and
                            // the question is skipped.
                            var decoded =
                                StringHelpers.AbsDiffCharCodes(
                                    keyPair.PrivateKey,
                                    rawQuestion);
                            questionJson =
                                ValueConverter.Base64ToUtf8(
                                    decoded);
                        }
                        catch
                        {
                            continue;
                        }
                    }

                    QuestionFile question = null;
                    try
                    {
                        // A null result from deserialization makes NormalizeCaseStudy throw, so
                        // the question is skipped; the null check below is a second guard.
                        question = Newtonsoft.Json.JsonConvert.DeserializeObject<QuestionFile>(questionJson);
                        question.NormalizeCaseStudy();
                    }
                    catch
                    {
                        continue;
                    }

                    //گرفتن تصاویر
                    if (question == null) continue;
                    foreach (var exhibit in question.Exhibits)
                    {
                        // Invoke runs synchronously on the UI thread, so each bitmap is stored and
                        // its key added to ExhibitIds before the loop moves on.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var bitmap =
                                ValueConverter.Base64ToBitmap(
                                    exhibit);
                            var imageKey =
                                ImageStore.Add(
                                    bitmap);
                            question.ExhibitIds.Add(imageKey);
                        });
                    }

                    // A question's section is replaced by the document's section with the same Id.
                    // It stays as deserialized if nothing matches, and it falls back to the first
                    // document section when the question has none.
                    if (question.Section != null)
                    {
                        var sectionId = question.Section.Id;
                        foreach (var section in document.Sections)
                        {
                            if (section.Id == sectionId)
                            {
                                question.Section = section;
                                break;
                            }
                        }
                    }
                    else if (document.Sections != null && 0 < document.Sections.Count)
                        question.Section = document.Sections.First();

                    document.Items.Add(question);
                }

                // A failed image record is silently skipped and does not advance the progress
                // counter.
                for (int index = 0;
                     index < imageCount;
                     index++)
                {
                    try
                    {
                        var rawImage =
                            BinaryFileHelper.ReadPrefixedString(rocStream);
                        var imageFile =
                            Newtonsoft.Json
                                .JsonConvert
                                .DeserializeObject<ImageFile>(
                                    ValueConverter.Base64ToUtf8(rawImage));
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var bitmap =
                                ValueConverter.Base64ToBitmap(
                                    imageFile.Data);
                            // The key from the image store replaces the key from the file, and
                            // later placeholder rewriting uses this key.
                            imageFile.Key =
                                ImageStore.Add(bitmap);
                            images.Add(imageFile);
                        });
                        backWorker.ReportProgress(DocumentLoader.ComputePercent(totalSteps, cee++));
                    }
                    catch
                    {
                    }
                }
            }
            // Rewrites placeholders by image name; for example, an image named "fig1" stored under
            // key 7 turns "[@_fig1_@]" into "[@_img_7_@]".
            foreach (var image in images)
                document.TestInfo.Description =
                    document.TestInfo.Description.Replace(
                        "[@_" + image.Name + "_@]",
                        "[@_img_" + image.Key.ToString() +
                        "_@]");

            // The model is rebuilt here and keeps the key pair resolved above. An error while
            // building the case studies fails the import.
            KeyPair secondaryKeys = exam.SecondaryApiKey;
            exam = document.ToTestInfoModel();
            exam.SecondaryApiKey = secondaryKeys;
            // Attachments come from the registry, which holds the entries set up for this import.
            exam.Attachments =
                document.BuildPageList(document.Registry);
            {
                // Each case study becomes one assessment in exam.Questions. Its questions go
                // either straight into that assessment or into a testlet group that is added to
                // it.
                foreach (var caseStudy in document.Exams)
                {
                    foreach (var image in images)
                        caseStudy.CaseText =
                            caseStudy.CaseText.Replace(
                                "[@_" + image.Name + "_@]",
                                "[@_img_" + image.Key
                                          + "_@]");
                    var assessment =
                        caseStudy.ToModel(
                            document.Registry);
                    object container = null;
                    // A testlet is used when the case text still has content after HTML is
                    // stripped and trimmed, or when any imported question tied to this case study
                    // carries case-study text.
                    if (!string.IsNullOrEmpty(
                            StringHelpers.StripHtml(
                                caseStudy.CaseText).Trim()) ||
                        document.Items
                            .Where(x => x.ExamId ==
                                        caseStudy.Id &&
                                        !string.IsNullOrEmpty(x.CaseStudy))
                            .Count() != 0)
                    {
                        // The title counts the items already in the assessment; with 0 items the
                        // title is "Testlet 1".
                        var group = new ContentGroup
                        {
                            Id = Guid.NewGuid(),
                            Title = "Testlet " + (assessment.Items.Count + 1),
                            Content = caseStudy.CaseText,
                            Weight = 20
                        };
                        foreach (var image in images)
                            group.Content =
                                group.Content.Replace(
                                    "[@_" + image.Name + "_@]",
                                    "[@_img_" + image.Key + "_@]");
                        foreach (var questionId in caseStudy.QuestionIds)
                        {
                            var question =
                                document.Items
                                    .FirstOrDefault(
                                        x => x.Id == questionId);
                            if (question != null)
                            {
                                foreach (var image in images)
                                    question.CaseStudyText =
                                        question.CaseStudyText.Replace(
                                            "[@_" + image.Name + "_@]",
                                            "[@_img_" + image.Key
                                                      + "_@]");
                                if (!string.IsNullOrEmpty(question.CaseStudy))
                                {
                                    // Level is the page's position in the group: 0 for the first
                                    // page, 1 for the next, and so on.
                                    var page = new ContentNode
                                    {
                                        Content = question.CaseStudyText,
                                        Level = group.Items.Count,
                                        Title = question.Name,
                                        Kind = ContentNode.CaseType.Page
                                    };
                                    group.Items
                                        .Add(page);
                                }
                            }
                        }
                        container = group;
                    }
                    else
                    {
                        container = assessment;
                    }

                    // A second pass over the same question ids rewrites image placeholders in
                    // every text field, converts the question, and files it into the chosen
                    // container.
                    foreach (var questionId in caseStudy.QuestionIds)
                    {
                        var question =
                            document.Items
                                .FirstOrDefault(
                                    x => x.Id == questionId);
                        if (question != null)
                        {
                            foreach (var image in images)
                            {
                                question.Text = question.Text.Replace(
                                    "[@_" + image.Name + "_@]",
                                    "[@_img_" + image.Key
                                              + "_@]");
                                question.Explanation =
    question.Explanation.Replace(
        "[@_" + image.Name + "_@]",
        "[@_img_" + image.Key
                  + "_@]");
                                question.CaseStudyText =
    question.CaseStudyText.Replace(
        "[@_" + image.Name + "_@]",
        "[@_img_" + image.Key
                  + "_@]");
                                foreach (var answer in question.Answers)
                                    answer.AnswerText =
                                        answer.AnswerText.Replace(
                                            "[@_" + image.Name + "_@]",
                                            "[@_img_" + image.Key
                                                      + "_@]");
                            }
                            var model =
                                question.ToModel(
                                    document.Registry);
                            // The model is tied to the assessment, and also to the testlet when a
                            // group was chosen.
                            model.ExamId =
                                assessment.Id;
                            if (container as ContentGroup != null)
                                model.TestletId =
                                    (container as ContentGroup).Id;

                            // The section is looked up again by Id and converted to its model
                            // form; if there is no match, the model's section is left as ToModel
                            // set it.
                            var matchedSection =
                                document.Sections.FirstOrDefault(x => x.Id == question.Section.Id);
                            if (matchedSection != null) model.Section = matchedSection.ToModel();
                            if (container as Assessment != null)
                                (container as Assessment).Questions.Add(model);
                            else if (container as ContentGroup != null)
                                (container as ContentGroup)
                                    .Answers.Add(model);
                        }
                        // Progress advances once per question id, even when no imported question
                        // has that id.
                        backWorker.ReportProgress(DocumentLoader.ComputePercent(totalSteps, cee++));
                    }

                    // The group becomes one item of the assessment only after all of its questions
                    // have been added.
                    if (container as ContentGroup != null)
                        assessment.Items.Add((container as ContentGroup));

                    exam.Questions.Add(assessment);
                }
            }

            ActiveBook.UpdatedAt = DateTime.Now;
            ActiveBook.ExamNumber = document.TestInfo.Number;
            ActiveBook.ExamName = document.TestInfo.Name;
            // The book is stored under its file hash: it is inserted when no record exists and
            // updated otherwise. Both calls block the worker thread.
            var existingRecord =
                ProjectRepository.GetByHashAsync(ActiveBook.FileHash).Result;
            if (existingRecord == null)
                ProjectRepository.InsertAsync(ActiveBook).Wait();
            else
                ProjectRepository.UpdateAsync(ActiveBook).Wait();
            // Saves the registry records collected while the models were built.
            PlaceholderData.SaveBindings(document.Registry.Records);

            // Finish leaves the progress bar as it is; the Exam reaches the UI through e.Result in
            // RunWorkerCompleted.
            backWorker.ReportProgress((int)ProgressSignal.Finish);
            e.Result = exam;
        }

        /// <summary>
        /// Reads the same header as the import, locks the file and starts at the same offset, but
        /// builds only a ScoreEntry with number, name, question count and case study count. It
        /// skips every question and image record.
        /// </summary>
        internal ScoreEntry ReadFileSummary()
        {
            ScoreEntry summary = null;
            using (FileStream stream =
                   new FileStream(ExtractedFilePath, FileMode.Open, FileAccess.ReadWrite))
            {
                stream.Lock(0, stream.Length);
                stream.Seek(951, SeekOrigin.Begin);
                var fileKey = BinaryFileHelper.ReadPrefixedString(stream);
                var fileSecret = BinaryFileHelper.ReadPrefixedString(stream);
                var questionCountText = BinaryFileHelper.ReadPrefixedString(stream);
                var imageCountText = BinaryFileHelper.ReadPrefixedString(stream);
                var questionCount =
                    ValueConverter.StringToInt(questionCountText);
                var imageCount =
                    ValueConverter.StringToInt(imageCountText);
                var testInfoData = BinaryFileHelper.ReadPrefixedString(stream);
                var caseStudiesData = BinaryFileHelper.ReadPrefixedString(stream);
                var sectionsData = BinaryFileHelper.ReadPrefixedString(stream);
                var testInfoJson =
                    ValueConverter.Base64ToUtf8(testInfoData);
                var testInfo =
                    Newtonsoft.Json.JsonConvert.
                        DeserializeObject<ExamFile>(testInfoJson);
                var caseStudiesJson =
                    ValueConverter.Base64ToUtf8(caseStudiesData);
                var caseStudies =
                    Newtonsoft.Json.JsonConvert.
                        DeserializeObject<List<CaseStudyFile>>(caseStudiesJson);
                summary = new ScoreEntry();
                summary.ExamNumber = testInfo.Number;
                summary.ExamName = testInfo.Name;
                summary.QuestionCount = questionCount;
                summary.ExamCount = caseStudies.Count();
            }

            // The file is deleted only after the stream is closed and only when parsing succeeded;
            // an exception above leaves the file in place.
            File.Delete(ExtractedFilePath);
            return summary;
        }

        /// <summary>
        /// Runs on the thread that started the worker, so the overlay's bar can be changed
        /// directly.
        /// </summary>
        private void ImportWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if ((int)ProgressSignal.Start == e.ProgressPercentage)
            {
                ImportPanel.LoadingOverlay.ProgressFill
                    .Width = 0;
            }
            else if ((int)ProgressSignal.Finish == e.ProgressPercentage)
            {
            }
            else
            {
                // The fill width is scaled to the track; for example, a 400-wide track at 25
                // percent gives a width of 100.
                ImportPanel.LoadingOverlay.ProgressFill
                    .Width = (ImportPanel.LoadingOverlay.ProgressTrack.ActualWidth * e.ProgressPercentage) / 100;
            }
        }

        private void ImportWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Checked before e.Result is used, because reading Result after a cancel or an error
            // throws.
            if (e.Cancelled || e.Error != null)
            {
                System.Windows.MessageBox.Show(
                    Resources.TextFailedToLoadFile +
                    ExamViewModel.Instance.FilePath,
                    Resources.AppName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                ImportPanel.CancelLoading();
                return;
            }

            // The view model gets the new Exam, and a config named after the file name part of the
            // file hash, before the panel shows the loaded exam.
            ExamViewModel.Instance.SelectedCourse = null;
            ExamViewModel.Instance.SelectedCourse =
                e.Result as Exam;
            ExamViewModel.Instance.Config =
                new Simulator.DataClasses.ExamFile(
                    Path.GetFileName(
                        ExamViewModel.Instance.FileHash));
            ImportPanel.ShowLoadedExam();
        }
    }
}
