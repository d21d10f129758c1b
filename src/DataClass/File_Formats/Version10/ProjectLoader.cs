/*
 * Loads an exam project from a file that has already been extracted to disk, builds an exam model
 * from it on a background worker, records the file in the project repository, and hands the model
 * to the view model. StartLoading runs LoadWorker_DoWork on ExtractedFilePath. DoWork reads a
 * fixed sequence of header fields, question strings, images and document thumbnails, decodes the
 * questions, rewrites image placeholders to image store ids, and links exams, groups and questions
 * by their numeric ids. Progress arrives either as a percentage or as a negative ProgressCode, and
 * LoadWorker_ProgressChanged turns it into a progress bar width. LoadWorker_RunWorkerCompleted
 * either reports failure or installs the result, while ReadProjectSummary reads only the header to
 * return titles and counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Linq;

using Simulator.ServiceClasses;
using Simulator.Repos;
using Simulator.DataClasses;
using Simulator.DataClasses.File_Formats;
using Simulator.DataClass.File_Formats;
using System.Collections.ObjectModel;
using N = Simulator.Properties.Resources;

namespace Simulator.DataClass.File_Formats.Version10
{
    /// <summary>
    /// ExtractedFilePath, WorkingDirectory, ActiveBook and ImportPanel are not declared in this
    /// class, so they come from FileFormatBase; DoWork reads and updates them from the worker
    /// thread.
    /// </summary>
    public class ProjectLoader : FileFormatBase
    {
        /// <summary>
        /// Returns at once. DoWork runs on a thread-pool thread, and ProgressChanged and
        /// RunWorkerCompleted are raised through the synchronization context captured when
        /// RunWorkerAsync is called, which is the UI thread when StartLoading is called from there.
        /// </summary>
        public void StartLoading()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += LoadWorker_DoWork;
            worker.ProgressChanged += LoadWorker_ProgressChanged;
            worker.RunWorkerCompleted += LoadWorker_RunWorkerCompleted;
            // The chained assignment sets both flags to true. DoWork ends early by setting
            // e.Cancel, not by polling CancellationPending.
            worker.WorkerReportsProgress = worker.WorkerSupportsCancellation = true;
            // The path is passed as e.Argument, but DoWork reads this.ExtractedFilePath directly.
            worker.RunWorkerAsync(this.ExtractedFilePath);
        }


        private void LoadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            ProjectDocument context = new ProjectDocument() ;
            Simulator.DataClasses.Exam Business = new Simulator.DataClasses.Exam();
            List<ImageAsset> Images = new List<ImageAsset>();
            // Clears the image store before anything is added to it, so every Uid assigned below
            // refers to an image from this file.
            Simulator.DataClasses.ImageStore.clear();

            // The registry is keyed to the active book's record id, and every later ToModel call
            // and the final SaveBindings use it.
            context.Registry.Initialize(ActiveBook.RecordId);
            // max is the total number of progress steps, set once the header counts are known, and
            // cur is the number of steps completed so far.
            Int32 max = 0, cur = 0;

            // The whole file is locked for the duration of the read, which stops other processes
            // from accessing it.
            using (FileStream fileStream = new FileStream(this.ExtractedFilePath, FileMode.Open, FileAccess.ReadWrite))
            {
                fileStream.Lock(0, fileStream.Length);
                // The header starts at byte 953. Each ReadPrefixedString advances the stream, so
                // the order of reads below must match the file layout exactly.
                fileStream.Seek(953, SeekOrigin.Begin);

                // Head
                String encw_syn = BinaryFileHelper.ReadPrefixedString(fileStream);
                // The first two strings are used only in the license step below.
                String unch_ncw = BinaryFileHelper.ReadPrefixedString(fileStream);
                String enc_size = BinaryFileHelper.ReadPrefixedString(fileStream);
                // size is the number of question strings that follow the header. imgs and docs are
                // the numbers of image and document records after them.
                Int32 size = ValueConverter.StringToInt(enc_size);

                String enc_imgs = BinaryFileHelper.ReadPrefixedString(fileStream);
                Int32 imgs = ValueConverter.StringToInt(enc_imgs);

                String enc_docs = BinaryFileHelper.ReadPrefixedString(fileStream);
                Int32 docs = ValueConverter.StringToInt(enc_docs);

                String doc_meta = BinaryFileHelper.ReadPrefixedString(fileStream);
                // The header record and the four collections below are stored as Base64 text of
                // UTF-8 JSON.
                context.Header = Newtonsoft.Json.JsonConvert.DeserializeObject<DetailRecord>(
                    ValueConverter.Base64ToUtf8(doc_meta));

                String enc_users = BinaryFileHelper.ReadPrefixedString(fileStream);
                context.Markers = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<SceneRecord>>(
                    ValueConverter.Base64ToUtf8(enc_users));

                String enc_works = BinaryFileHelper.ReadPrefixedString(fileStream);
                context.Records = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<LinkRecord>>(
                    ValueConverter.Base64ToUtf8(enc_works));

                String enc_catas = BinaryFileHelper.ReadPrefixedString(fileStream);
                context.Notes = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<GroupRecord>>(
                    ValueConverter.Base64ToUtf8(enc_catas));

                String enc_groups = BinaryFileHelper.ReadPrefixedString(fileStream);
                context.Layers = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<ProfileRecord>>(
                    ValueConverter.Base64ToUtf8(enc_groups));

                KeyPair document = null;

                // The key pair is fetched only when the license refresh succeeds and the first
                // header string differs from a fixed decrypted value. In every other case the
                // fallback keys below are used.
                if (Simulator.DataClasses.ExamViewModel.Instance.RefreshLicense())
                {
                    if (StringHelpers.DecryptAes("57Df3DQhOLBItdA2ZWNqDO==") != encw_syn)
                    {
                        // .Result blocks the worker thread until the async load finishes.
                        document = ExamFileLoader.LoadExamAsync(encw_syn, unch_ncw, true).Result;

                        if (document == null)
                        {
                            // If the fetch returns null, the user decides whether to continue.
                            // Cancelling reports Finish and returns before the file is deleted,
                            // and RunWorkerCompleted then sees Cancelled and shows the failure
                            // message.
                            e.Cancel = DialogService.ConfirmDemoCancel(worker);
                            if (e.Cancel)
                            {
                                worker.ReportProgress((Int32)ProgressCode.Finish);
                                return;
                            }
                        }
                    }
                }

                // The private key set here is the one used later to decode question strings that
                // are not plain Base64.
                if (document != null)
                {
                    Business.SecondaryApiKey.PublicKey = document.PublicKey;
                    Business.SecondaryApiKey.PrivateKey = document.PrivateKey;
                }
                else
                {
                    Business.SecondaryApiKey.PublicKey = StringHelpers.DecryptAes("57Df3DQhOLBItdA2ZWNqDO==");
                    Business.SecondaryApiKey.PrivateKey = StringHelpers.DecryptAes("57Df3DQhOLBItdA2ZWNqDO==");
                }

                // Size
                max += size * 2;
                // Each question counts twice, once when it is decoded and once when it is placed
                // into an exam, and each image and document counts once. For example, 10
                // questions, 3 images and 2 documents give max = 25.
                max += imgs + docs;

                // The question strings are held raw so the stream can move on to the image
                // section; they are decoded only after images and documents have been read.
                List<String> enc_docents = new List<String>();

                for (Int32 i = 0; i < size; ++i)
                {
                    String enc_docent = BinaryFileHelper.ReadPrefixedString(fileStream);
                    enc_docents.Add(enc_docent);
                }

                // Images
                for (Int32 i = 0; i < imgs; ++i)
                {
                    try
                    {
                        // Each image record is a name string followed by image data. The name is
                        // kept so that "[@_name_@]" placeholders can be found later.
                        String enc_image_meta = BinaryFileHelper.ReadPrefixedString(fileStream);
                        ImageAsset image = new ImageAsset() { ImageName = enc_image_meta };
                        // The bitmap is created and stored on the UI dispatcher because WPF
                        // objects belong to the thread that creates them. Invoke blocks until that
                        // is done, so the stream reads stay in order.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            BitmapImage bitmap_image = BinaryFileHelper.ReadImage(fileStream);
                            image.SetCachedImage(bitmap_image);
                            image.Uid = Simulator.DataClasses.ImageStore.Add(bitmap_image);
                        });
                        // An image whose read throws is not added, so placeholders that use its
                        // name stay unchanged.
                        Images.Add(image);
                    }
                    catch
                    {
                        // Skip images that cannot be read
                    }
                    finally
                    {
                        // The finally block makes every image record count as one progress step,
                        // whether it loaded or not.
                        worker.ReportProgress(DocumentLoader.ComputePercent(max, cur++));
                    }
                }

                // Docs
                for (Int32 i = 0; i < docs; ++i)
                {
                    // Each document record is a number string, a caption string and image data.
                    // The number is what question Indices, Mode and group Indices refer to.
                    String enc_doc_meta = BinaryFileHelper.ReadPrefixedString(fileStream);
                    String enc_doc = BinaryFileHelper.ReadPrefixedString(fileStream);

                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        BitmapImage bitmap_image = BinaryFileHelper.ReadImage(fileStream);
                        context.Tracks.Add(new PreviewRecord()
                        {
                            Caption = enc_doc,
                            Number = ValueConverter.StringToInt(enc_doc_meta),
                            Thumbnail = bitmap_image,
                            Uid = Simulator.DataClasses.ImageStore.Add(bitmap_image)
                        });
                    });

                    // One progress step is counted per document record.
                    worker.ReportProgress(DocumentLoader.ComputePercent(max, cur++));
                }

                // Each question is first tried as plain Base64. If that throws, it is combined
                // with the private key through AbsDiffCharCodes and decoded again. If either
                // decoding or the JSON step fails, the question is skipped with no progress step.
                foreach (String enc_docent in enc_docents.ToList())
                {
                    String dec_docent = enc_docent;
                    Boolean Failed = false;

                    try
                    {
                        dec_docent = ValueConverter.Base64ToUtf8(enc_docent);
                    }
                    catch
                    {
                        Failed = true;
                    }

                    if (Failed)
                    {
                        try
                        {
                            // This fallback depends on the key pair chosen above, so a question
                            // encoded for another key is simply dropped.
                            string dt = StringHelpers.AbsDiffCharCodes(Business.SecondaryApiKey.PrivateKey, enc_docent);
                            dec_docent = ValueConverter.Base64ToUtf8(dt);
                        }
                        catch
                        {
                            continue;
                        }
                    }

                    RunRecord docent = null;
                    try
                    {
                        docent = Newtonsoft.Json.JsonConvert.DeserializeObject<RunRecord>(dec_docent);
                        // Every decoded question gets a fresh Guid, and Number, not Uid, is what
                        // the file's cross-references use.
                        docent.Uid = Guid.NewGuid();
                    }
                    catch
                    {
                        continue;
                    }

                    // Deserializing the JSON text "null" returns null without throwing, which this
                    // check catches.
                    if (docent == null) continue;

                    context.Groups.Add(docent);
                    worker.ReportProgress(DocumentLoader.ComputePercent(max, cur++));
                }
            }

            // Delete original
            File.Delete(this.ExtractedFilePath);

            // Restore working directory
            Directory.SetCurrentDirectory(this.WorkingDirectory);

            // Runs after the file has been closed and deleted. Each "[@_name_@]" placeholder
            // becomes "[@_img_" plus the stored image's Uid plus "_@]"; for an image named map,
            // "[@_map_@]" is replaced by that Uid form.
            foreach (RunRecord docent in context.Groups)
            {
                foreach (ImageAsset image in Images)
                {
                    docent.BodyHtml = docent.BodyHtml.Replace("[@_" + image.ImageName + "_@]", "[@_img_" + image.Uid.ToString() + "_@]");
                    docent.SummaryHtml = docent.SummaryHtml.Replace("[@_" + image.ImageName + "_@]", "[@_img_" + image.Uid.ToString() + "_@]");

                    // Detail paragraphs are rewritten only for questions whose Minimum is 1 or 2.
                    if (docent.Minimum == 2 || docent.Minimum == 1)
                    {
                        foreach (Paragraph quote in docent.Details)
                        {
                            quote.Text = quote.Text.Replace("[@_" + image.ImageName + "_@]", "[@_img_" + image.Uid.ToString() + "_@]");
                        }
                    }
                }

                // Indices holds document numbers. Each one that matches a preview adds that
                // preview's Uid, and numbers with no match are ignored.
                foreach (Int32 doc_id in docent.Indices)
                {
                    PreviewRecord document_item = context.Tracks.FirstOrDefault(x => x.Number == doc_id);
                    if (document_item != null) docent.RelatedUids.Add(document_item.Uid);
                }

                // Mode is also a document number, and the first preview that matches it becomes
                // the question's GroupUid.
                PreviewRecord signature_item = context.Tracks.FirstOrDefault(x => x.Number == docent.Mode);
                if (signature_item != null) docent.GroupUid = signature_item.Uid;
            }

            // The model is rebuilt here and keeps the key pair set above.
            Simulator.DataClasses.KeyPair secondaryKeys = Business.SecondaryApiKey;
            // CreateHeaderData returns a new Exam, so the key pair saved above is copied back onto
            // it. The model is marked Inactive.
            Business = context.CreateHeaderData();
            Business.SecondaryApiKey = secondaryKeys;
            Business.Format = Simulator.DataClasses.ActivationState.Inactive;
            Business.Attachments = context.ToSessionItems(context.Registry);

            // Content groups are built from Notes and question groups from Layers before the
            // exams, because exams look them up by id.
            List<Simulator.DataClasses.ContentGroup> cat_entities = new List<Simulator.DataClasses.ContentGroup>();
            List<Simulator.DataClasses.QuestionGroup> gr_entities = new List<Simulator.DataClasses.QuestionGroup>();

            foreach (ImageAsset image in Images)
            {
                Business.Description = Business.Description.Replace("[@_" + image.ImageName + "_@]", "[@_img_" + image.Uid.ToString() + "_@]");
            }

            // The summary and two levels of entry labels are rewritten, then the record is
            // converted, and its document numbers become image ids on the converted group's
            // options.
            foreach (GroupRecord cat in context.Notes)
            {
                foreach (ImageAsset image in Images)
                {
                    cat.Summary = cat.Summary.Replace("[@_" + image.ImageName + "_@]", "[@_img_" + image.Uid.ToString() + "_@]");

                    foreach (CaseNode cate in cat.Entries)
                    {
                        cate.Label = cate.Label.Replace("[@_" + image.ImageName + "_@]", "[@_img_" + image.Uid.ToString() + "_@]");

                        foreach(CaseNode catee in cate.Children)
                            catee.Label = catee.Label.Replace("[@_" + image.ImageName + "_@]", "[@_img_" + image.Uid.ToString() + "_@]");
                    }
                }

                Simulator.DataClasses.ContentGroup cat_entity = cat.ToModel(context.Registry);

                foreach (Int32 doc_id in cat.Indices)
                {
                    PreviewRecord document_item = context.Tracks.FirstOrDefault(x => x.Number == doc_id);
                    if (document_item != null) cat_entity.Options.ImageIds.Add(document_item.Uid);
                }

                cat_entities.Add(cat_entity);
            }

            foreach (ProfileRecord gr in context.Layers)
            {
                gr_entities.Add(gr.ToModel());
            }

            // Each SceneRecord becomes one assessment. A PrimaryIndices number is looked up among
            // Notes first and among Layers only if no Note matches, so a number present in both
            // resolves to the Note.
            foreach (SceneRecord user in context.Markers)
            {
                Simulator.DataClasses.Assessment user_entity = user.ToModel(context.Registry);

                foreach (Int32 category_id in user.PrimaryIndices)
                {
                    GroupRecord category = context.Notes.FirstOrDefault(x => x.Number == category_id);
                    if (category != null)
                    {
                        Guid category_entity_id = category.Uid;
                        // The converted content group is found by comparing its Id with the
                        // record's Uid.
                        Simulator.DataClasses.ContentGroup category_entity = cat_entities.FirstOrDefault(x => x.Id == category_entity_id);

                        if (category_entity != null)
                        {
                            foreach (Int32 ent_id in category.Values)
                            {
                                RunRecord ent = context.Groups.FirstOrDefault(x => x.Number == ent_id);

                                if (ent != null)
                                {
                                    // A question gets the group as TestletId and the exam as
                                    // ExamId, and its Section comes from the LinkRecord whose
                                    // Number equals the question's Order.
                                    Simulator.DataClasses.Question entry = ent.ToModel(context.Registry);
                                    entry.TestletId = category_entity.Id;
                                    entry.ExamId = user_entity.Id;

                                    if (entry != null)
                                    {
                                        LinkRecord work = context.Records.FirstOrDefault(x => x.Number == ent.Order);
                                        if (work != null) entry.Section = work.GetModel();

                                        category_entity.Answers.Add(entry);
                                    }
                                }

                                // One step is counted per listed question number, whether or not a
                                // question with that number was decoded.
                                worker.ReportProgress(DocumentLoader.ComputePercent(max, cur++));
                            }

                            user_entity.Items.Add(category_entity);
                        }
                    }
                    else
                    {
                        ProfileRecord group_item = context.Layers.FirstOrDefault(x => x.Number == category_id);

                        if (group_item != null)
                        {
                            // Question groups are found the same way, by comparing the converted
                            // group's Id with the ProfileRecord's Uid.
                            Simulator.DataClasses.QuestionGroup group_entity = gr_entities.FirstOrDefault(x => x.Id == group_item.Uid);

                            foreach (Int32 ent_id in group_item.Values)
                            {
                                RunRecord ent = context.Groups.FirstOrDefault(x => x.Number == ent_id);

                                if (ent != null)
                                {
                                    Simulator.DataClasses.Question entry = ent.ToModel(context.Registry);
                                    entry.TestletId = group_entity.Id;
                                    entry.ExamId = user_entity.Id;

                                    if (entry != null)
                                    {
                                        LinkRecord work = context.Records.FirstOrDefault(x => x.Number == ent.Order);
                                        if (work != null) entry.Section = work.GetModel();

                                        group_entity.Answers.Add(entry);
                                    }
                                }

                                worker.ReportProgress(DocumentLoader.ComputePercent(max, cur++));
                            }

                            user_entity.Items.Add(group_entity);
                        }
                    }
                }

                // SecondaryIndices lists questions attached directly to the exam. These get an
                // ExamId but no TestletId.
                foreach (Int32 ent_id in user.SecondaryIndices)
                {
                    RunRecord ent = context.Groups.FirstOrDefault(x => x.Number == ent_id);

                    if (ent != null)
                    {
                        Simulator.DataClasses.Question entry = ent.ToModel(context.Registry);
                        entry.ExamId = user_entity.Id;

                        if (entry != null)
                        {
                            LinkRecord work = context.Records.FirstOrDefault(x => x.Number == ent.Order);
                            if (work != null) entry.Section = work.GetModel();

                            user_entity.Questions.Add(entry);
                        }
                    }

                    worker.ReportProgress(DocumentLoader.ComputePercent(max, cur++));
                }

                Business.Questions.Add(user_entity);
            }

            // QuestionCount here is the number of questions that decoded successfully, which can
            // be lower than the header's size.
            ActiveBook.UpdatedAt = DateTime.Now;
            ActiveBook.ExamCount = context.Markers.Count;
            ActiveBook.QuestionCount = context.Groups.Count;
            ActiveBook.ExamNumber = context.Header.Heading;
            ActiveBook.ExamName = context.Header.Title;

            // The book is looked up by file hash, then inserted if it is new or updated if it
            // exists. Both calls block the worker thread.
            Simulator.DataClasses.ServiceRecord dbo = ProjectRepository.GetByHashAsync(
                ActiveBook.FileHash).Result;

            if (dbo == null)
                ProjectRepository.InsertAsync(ActiveBook).Wait();
            else ProjectRepository.UpdateAsync(ActiveBook).Wait();

            // Saves the registry entries collected by the ToModel calls above.
            PlaceholderData.SaveBindings(context.Registry.Records);

            // Finish is reported before the result is set. ProgressChanged ignores Finish, so the
            // bar keeps its last width.
            worker.ReportProgress((int)ProgressCode.Finish);
            e.Result = Business;
        }

        /// <summary>
        /// Reads only the header fields up to the exam list and returns titles and counts.
        /// QuestionCount here is the header's size. The extracted file is deleted afterwards, so a
        /// full load needs the file to be extracted again.
        /// </summary>
        internal Simulator.DataClasses.ScoreEntry ReadProjectSummary()
        {
            Simulator.DataClasses.ScoreEntry Context = null;

            using (FileStream fileStream = new FileStream(this.ExtractedFilePath, FileMode.Open, FileAccess.ReadWrite))
            {
                fileStream.Lock(0, fileStream.Length);
                fileStream.Seek(953, SeekOrigin.Begin);

                // Head
                String encw_syn = BinaryFileHelper.ReadPrefixedString(fileStream);
                String unch_ncw = BinaryFileHelper.ReadPrefixedString(fileStream);
                String enc_size = BinaryFileHelper.ReadPrefixedString(fileStream);
                Int32 size = ValueConverter.StringToInt(enc_size);

                String enc_imgs = BinaryFileHelper.ReadPrefixedString(fileStream);
                Int32 imgs = ValueConverter.StringToInt(enc_imgs);

                String enc_docs = BinaryFileHelper.ReadPrefixedString(fileStream);
                Int32 docs = ValueConverter.StringToInt(enc_docs);

                String doc_meta = BinaryFileHelper.ReadPrefixedString(fileStream);
                DetailRecord doc_context = Newtonsoft.Json.JsonConvert.DeserializeObject<DetailRecord>(
                    ValueConverter.Base64ToUtf8(doc_meta));

                String enc_users = BinaryFileHelper.ReadPrefixedString(fileStream);
                ObservableCollection<SceneRecord> users = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<SceneRecord>>(
                    ValueConverter.Base64ToUtf8(enc_users));

                Context = new Simulator.DataClasses.ScoreEntry();
                Context.ExamNumber = doc_context.Heading;
                Context.ExamName = doc_context.Title;
                Context.QuestionCount = size;
                Context.ExamCount = users.Count();
            }

            // Delete original
            File.Delete(this.ExtractedFilePath);
            return Context;
        }

        /// <summary>
        /// Start resets the bar to zero and Finish leaves it as it is. Any other value is taken as
        /// a percentage: with a 200-pixel track, 40 gives a width of 80.
        /// </summary>
        private void LoadWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressCode.Start == (ProgressCode)e.ProgressPercentage)
            {
                ImportPanel.LoadingOverlay.ProgressFill.Width = 0;
            }
            else
            {
                if (ProgressCode.Finish == (ProgressCode)e.ProgressPercentage) return;
                ImportPanel.LoadingOverlay.ProgressFill.Width = ImportPanel.LoadingOverlay.ProgressTrack.ActualWidth * e.ProgressPercentage / 100.0f;
            }
        }

        /// <summary>
        /// A cancelled load or an exception thrown in DoWork both end here with the failure
        /// message.
        /// </summary>
        private void LoadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
            {
                MessageBox.Show(N.TextFailedToLoadFile + Simulator.DataClasses.ExamViewModel.Instance.FilePath, N.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                ImportPanel.CancelLoading();
                return;
            }

            Simulator.DataClasses.ExamViewModel.Instance.SelectedCourse = null;
            // The result cast gives null if the worker's result is not an Exam.
            Simulator.DataClasses.ExamViewModel.Instance.SelectedCourse = e.Result as Simulator.DataClasses.Exam;
            // The config is named after the file-name part of the view model's FileHash.
            Simulator.DataClasses.ExamViewModel.Instance.Config = new Simulator.DataClasses.ExamFile(Path.GetFileName(Simulator.DataClasses.ExamViewModel.Instance.FileHash));

            ImportPanel.ShowLoadedExam();
        }

        /// <summary>
        /// The codes are negative so they cannot be mistaken for the 0–100 percentages passed to
        /// ReportProgress.
        /// </summary>
        private enum ProgressCode { Start = -100, Finish = -200, ChangeStep = -300, UnknownError = -400, NoMemory = -500 }
    }
}
