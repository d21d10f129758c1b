/*
 * Imports a version 8 exam file on a background worker and turns it into an Exam model for
 * ExamViewModel. StartImport starts the worker. Worker_DoWork reads a header of prefixed strings
 * at a fixed offset, then decodes the question records and the image records. It rewrites image
 * placeholders to stored image ids, builds assessments and testlets, and inserts or updates the
 * ActiveBook record. Progress reaches Worker_ProgressChanged as percentages or negative sentinel
 * codes, and Worker_RunWorkerCompleted either hands over the result or shows a load error.
 * ReadSummary reads only the same header for names and counts, then deletes the extracted file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Simulator.DataClasses;
using Simulator.DataClasses.File_Formats;
using Simulator.Properties;
using Simulator.Repos;
using Simulator.ServiceClasses;

namespace Simulator.DataClass.File_Formats.Version8
{
	public class ImportPage : FileFormatBase
	{
		/// <summary>
		/// Sentinel values sent through ReportProgress. They are negative so they can't be mistaken
		/// for the percentages the import reports.
		/// </summary>
		private enum ProgressCode
		{
			Start = -100,
			Finish = -200,
			ChangeStep = -300,
			UnknownError = -400,
			NoMemory = -500
		}
		
		
		/// <summary>
		/// Runs the import off the UI thread. The handlers are attached before RunWorkerAsync, so
		/// no event is missed.
		/// </summary>
		public void StartImport()
		{
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += Worker_DoWork;
			worker.ProgressChanged += Worker_ProgressChanged;
			worker.RunWorkerCompleted += Worker_RunWorkerCompleted;

			// Progress must be enabled, because BackgroundWorker.ReportProgress throws
			// InvalidOperationException when WorkerReportsProgress is false.
			worker.WorkerReportsProgress = worker.WorkerSupportsCancellation = true;


			worker.RunWorkerAsync(ExtractedFilePath);
		}
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker worker = sender as BackgroundWorker;
            ExamDocumentV8 document = new ExamDocumentV8();
            Exam file_container = new Exam();
            List<ImageAsset> mediaFiles = new List<ImageAsset>();

            // The image store is emptied before ids are handed out below, so the stored images
            // come only from this file.
            ImageStore.clear();

            App app = (App)Application.Current;
            document.Registry.Initialize(ActiveBook.RecordId);

            int writingProcess = 0;
            int db = 0;

            using (FileStream fs = new FileStream(ExtractedFilePath, FileMode.Open, FileAccess.ReadWrite))
            {
                // Locks the whole file while reading. Disposing the stream at the end of the using
                // block releases the lock.
                fs.Lock(0, fs.Length);
                // The header starts at byte offset 951. ReadSummary seeks to the same offset and
                // reads the same fields, so both must change together.
                fs.Seek(951, SeekOrigin.Begin);

                // The header is seven prefixed strings in a fixed order: two values used for key
                // loading, the question record count, the image record count, then Base64 JSON for
                // the exam info, the exams and the sections.
                string lengthDBText = BinaryFileHelper.ReadPrefixedString(fs);
                string versionInfo = BinaryFileHelper.ReadPrefixedString(fs);
                string timestampText = BinaryFileHelper.ReadPrefixedString(fs);
                string checksumText = BinaryFileHelper.ReadPrefixedString(fs);

                // These hold the number of question records and image records that follow the
                // header, and both loops below depend on them.
                int DbStartPos = ValueConverter.StringToInt(timestampText);
                int DbStartPos2 = ValueConverter.StringToInt(checksumText);

                string userOptionsString = BinaryFileHelper.ReadPrefixedString(fs);
                string filesString = BinaryFileHelper.ReadPrefixedString(fs);
                string fileRelationsString = BinaryFileHelper.ReadPrefixedString(fs);

                // Any exception while decoding these ends DoWork, and the completed handler then
                // shows the load error.
                document.TestInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<ExamInfo>(ValueConverter.Base64ToUtf8(userOptionsString));
                document.Exams = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ExamDto>>(ValueConverter.Base64ToUtf8(filesString));
                document.Sections = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SectionDto>>(ValueConverter.Base64ToUtf8(fileRelationsString));


                ActiveBook.ExamCount = document.Exams.Count;
                ActiveBook.QuestionCount = DbStartPos;
                
                Simulator.DataClasses.KeyPair GlobalSettingsDataBase = null;

                #region One
                // Keys are loaded only when RefreshLicense returns true and the first header
                // string differs from the decrypted constant. In every other case the fallback
                // keys below are used.
                if (ExamViewModel.Instance.RefreshLicense())
                {
                    if (StringHelpers.DecryptAes("57Df3DQhOLBItdA2ZWNqDO==") != lengthDBText)
                    {
                        // .Result blocks the worker thread until loading finishes. This code runs
                        // on the background thread, not the UI thread.
                        GlobalSettingsDataBase = ExamFileLoader.LoadExamAsync(lengthDBText, versionInfo, true).Result;
                        if (GlobalSettingsDataBase == null)
                        {
                            // When no key pair comes back, the user is asked. Setting e.Cancel
                            // makes RunWorkerCompleted see Cancelled and show the failure message.
                            e.Cancel = DialogService.ConfirmDemoCancel(worker);

                            if (e.Cancel)
                            {
                                worker.ReportProgress((int)(ProgressCode.Finish));
                                return;
                            }
                        }
                    }
                }
                #endregion

                if(GlobalSettingsDataBase != null)
                {
                    file_container.SecondaryApiKey.PublicKey = GlobalSettingsDataBase.PublicKey;
                    file_container.SecondaryApiKey.PrivateKey = GlobalSettingsDataBase.PrivateKey;
                }
                else
                {
                    // Without a loaded pair, both keys come from the same decrypted constant.
                    file_container.SecondaryApiKey.PublicKey = StringHelpers.DecryptAes("57Df3DQhOLBItdA2ZWNqDO==");
                    file_container.SecondaryApiKey.PrivateKey = StringHelpers.DecryptAes("57Df3DQhOLBItdA2ZWNqDO==");
                }

                // The progress total counts each question twice, once while reading and once while
                // building exams, plus each image. For example, 10 questions and 3 images give 20
                // + 3 = 23 steps, and db counts the steps done so far.
                writingProcess += DbStartPos * 2;
                writingProcess += DbStartPos2;
                // Each record is read from the stream before any decision to skip it, so the
                // position stays aligned with the next record.
                for (int i = 0; i < DbStartPos; ++i)
                {
                    worker.ReportProgress(DocumentLoader.ComputePercent(writingProcess, db++));
                    string json = BinaryFileHelper.ReadPrefixedString(fs);
                    string output = "";
                    bool er = false;
                    // A record is first decoded as plain Base64. If that throws, the record is
                    // transformed with the loaded private key and decoded again.
                    try
                    {
                        output = ValueConverter.Base64ToUtf8(json);
                    }
                    catch
                    {
                        er = true;
                    }

                    if (er)
                    {
                        // Any exception in this retry skips the record, including the case where
                        // no key pair was loaded and GlobalSettingsDataBase is null.
                        try
                        {
                            string convertedJSON = StringHelpers.AbsDiffCharCodes(GlobalSettingsDataBase.PrivateKey, json);
                            output = ValueConverter.Base64ToUtf8(convertedJSON);
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    
                    QuestionDto decomp = null;
                    // Records that fail JSON parsing or UpdateCaseStudyText are dropped without
                    // any report.
                    try
                    {
                        decomp = Newtonsoft.Json.JsonConvert.DeserializeObject<QuestionDto>(output);
                        decomp.UpdateCaseStudyText();
                    }
                    catch
                    {
                        continue;
                    }
                        
                    if (decomp == null)
                    {
                        continue;
                    }
                    else
                    {
                        // The deserialized Section is replaced by the instance with the same Id
                        // from document.Sections, so questions share one object per section. If
                        // there is no match, the deserialized copy stays. A question with no
                        // section gets the first section, if any exist.
                        if(decomp.Section != null)
                        {
                            Int32 ggg = decomp.Section.Id;
                            foreach(SectionDto _fcc in document.Sections)
                            {
                                if(_fcc.Id == ggg)
                                {
                                    decomp.Section = _fcc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if(document.Sections != null && 0 < document.Sections.Count)
                                decomp.Section = document.Sections.First();
                        }
                    }
                    document.Items.Add(decomp);
                }
                int ig = 0;
                // Image records follow the question records, each a name string and then image
                // data. Exceptions are swallowed and ig still advances, so exactly DbStartPos2
                // attempts are made.
                while (ig < DbStartPos2)
                {
                    try
                    {
                        string line1 = BinaryFileHelper.ReadPrefixedString(fs);
                        ImageAsset mf = new ImageAsset() { ImageName = line1 };
                        object obj = new object();
                        // Dispatcher.Invoke is synchronous, so the bitmap is created on the UI
                        // thread and the stream has moved past the image before the name check
                        // below.
                        System.Windows.Application.Current.Dispatcher.Invoke((System.Delegate)new System.Action<object>((object res) =>
                        {
                            BitmapImage bitmap = BinaryFileHelper.ReadImage(fs);
                            mf.MappedId = ImageStore.Add(bitmap);
                            mediaFiles.Add(mf);
                        }), new object[] { obj });
                        // A name starting with "QST:" links the image to the question whose Id
                        // follows the prefix; for example, "QST:42" adds the image id to question
                        // 42's LinkedIds. A name shorter than four characters throws here and the
                        // catch swallows it. The image stays stored, but no progress step is
                        // reported for it.
                        if(mf.ImageName.Substring(0, 4) == "QST:")
                        {
                            int IdemX = ValueConverter.StringToInt(mf.ImageName.Replace("QST:", ""));
                            QuestionDto cap = document.Items.FirstOrDefault(x => x.Id == IdemX);
                            if(cap != null)
                            {
                                cap.LinkedIds.Add(mf.MappedId);
                            }
                        }

                        worker.ReportProgress(DocumentLoader.ComputePercent(writingProcess, db++));
                    }
                    catch
                    {}
                    ig++;
                }
            }
            foreach (ImageAsset mi in mediaFiles)
            {
                // A placeholder [@_name_@] becomes [@_img_id_@]. For example, an image named logo
                // stored as id 5 turns [@_logo_@] into [@_img_5_@]. The same rewrite is applied to
                // case studies and question fields below.
                document.TestInfo.Description = document.TestInfo.Description.Replace("[@_" + mi.ImageName + "_@]", "[@_img_" + mi.MappedId.ToString() + "_@]");
            }

            // The model is rebuilt here and keeps the key pair set above.
            KeyPair secondaryKeys = file_container.SecondaryApiKey;
            file_container = document.ToTestInfoModel();
            file_container.SecondaryApiKey = secondaryKeys;

            file_container.Attachments = document.BuildPageList(document.Registry);

            // An exception in this loop fails the import.
            {
                foreach (ExamDto fc in document.Exams)
                {
                    foreach (ImageAsset mi in mediaFiles)
                    {
                        fc.CaseStudy = fc.CaseStudy.Replace("[@_" + mi.ImageName + "_@]", "[@_img_" + mi.MappedId.ToString() + "_@]");
                    }
                    Simulator.DataClasses.Assessment fileJI = fc.ToAssessment(document.Registry);
                    object fileJI2 = null;
                    // A testlet is built when the exam's case study has visible text after HTML is
                    // stripped, or when any of its questions has case study text. Otherwise
                    // questions go straight into the assessment.
                    if (!String.IsNullOrEmpty(StringHelpers.StripHtml(fc.CaseStudy).Trim()) || 
                        document.Items.Where(x => x.ExamId == fc.Id &&
                                                 !String.IsNullOrEmpty(x.CaseStudyText)).Count() != 0)
                    {
                        // The title numbers the testlet after the items already on the assessment,
                        // so it reads "Testlet 1" when there are none.
                        ContentGroup pc = new ContentGroup()
                        {
                            Id = Guid.NewGuid(),
                            Title = "Testlet " + (fileJI.Items.Count + 1).ToString(),
                            Content = fc.CaseStudy,
                            Weight = 20
                        };

                        foreach (ImageAsset mi in mediaFiles)
                        {
                            pc.Content = pc.Content.Replace("[@_" + mi.ImageName + "_@]", "[@_img_" + mi.MappedId.ToString() + "_@]");
                        }

                        foreach (Int32 pmi in fc.Questions)
                        {
                            QuestionDto _pri2 = document.Items.Where(x => x.Id == pmi).FirstOrDefault();
                            if (_pri2 != null)
                            {
                                foreach (ImageAsset mi in mediaFiles)
                                {
                                    _pri2.CaseStudy = _pri2.CaseStudy.Replace("[@_" + mi.ImageName + "_@]", "[@_img_" + mi.MappedId.ToString() + "_@]");
                                }
                                if (!String.IsNullOrEmpty(_pri2.CaseStudyText))
                                {
                                    // Level is the page's position within the testlet: 0 for the
                                    // first page added, 1 for the next, and so on.
                                    ContentNode pfc = new ContentNode()
                                    {
                                        Content = _pri2.CaseStudy,
                                        Level = pc.Items.Count,
                                        Title = _pri2.Name,
                                        Kind = ContentNode.CaseType.Page
                                    };
                                    pc.Items.Add(pfc);
                                }
                            }
                        }
                            
                            
                        fileJI2 = pc;
                    }
                    else
                        fileJI2 = fileJI;

                    // Each question id reports one progress step whether or not the question is
                    // found. This is the second per-question step counted in writingProcess.
                    foreach (Int32 pmi in fc.Questions)
                    {
                        QuestionDto _pri2 = document.Items.Where(x => x.Id == pmi).FirstOrDefault();
                        if (_pri2 != null)
                        {
                            #region Замена параметров
                            foreach (ImageAsset mi in mediaFiles)
                            {
                                _pri2.Explanation = _pri2.Explanation.Replace("[@_" + mi.ImageName + "_@]", "[@_img_" + mi.MappedId.ToString() + "_@]");
                                _pri2.QuestionHtml = _pri2.QuestionHtml.Replace("[@_" + mi.ImageName + "_@]", "[@_img_" + mi.MappedId.ToString() + "_@]");
                                _pri2.CaseStudy = _pri2.CaseStudy.Replace("[@_" + mi.ImageName + "_@]", "[@_img_" + mi.MappedId.ToString() + "_@]");

                                foreach (Answer pcr in _pri2.Answers)
                                {
                                    pcr.AnswerText = pcr.AnswerText.Replace("[@_" + mi.ImageName + "_@]", "[@_img_" + mi.MappedId.ToString() + "_@]");
                                }
                            }

                            // Conversion happens after the placeholder rewrite, so the Question
                            // carries the image ids. ExamId points to the assessment even when the
                            // question goes into a testlet, whose Id becomes TestletId.
                            Question pfcx = _pri2.ToQuestion(document.Registry);
                            pfcx.ExamId = fileJI.Id;
                            if (fileJI2 is ContentGroup) pfcx.TestletId = (fileJI2 as ContentGroup).Id;

                            // The question's section is looked up again in document.Sections and
                            // converted only when found.
                            SectionDto pns = document.Sections.FirstOrDefault(x => x.Id == _pri2.Section.Id);
                            if (pns != null) pfcx.Section = pns.ToExamSection();

                            #endregion

                            if (fileJI2 is ContentGroup) (fileJI2 as ContentGroup).Answers.Add(pfcx);
                            else if (fileJI2 is Assessment) (fileJI2 as Assessment).Questions.Add(pfcx);
                        }
                        worker.ReportProgress(DocumentLoader.ComputePercent(writingProcess, db++));
                    }
                    // The testlet is attached only after all its questions are added, and the
                    // assessment is added to the container in both cases.
                    if (fileJI2 is ContentGroup) fileJI.Items.Add(fileJI2 as ContentGroup);
                    file_container.Questions.Add(fileJI);

                }
            }
            //--- Setting: Last opening: date
            ActiveBook.UpdatedAt = DateTime.Now;


            // The exam number and name from the header info are copied onto ActiveBook before it
            // is saved.
            ActiveBook.ExamNumber = document.TestInfo.Number;

            ActiveBook.ExamName = document.TestInfo.Name;


            // ActiveBook is looked up by FileHash, inserted if missing and updated otherwise.
            // .Result and .Wait block the worker thread.
            ServiceRecord ti = ProjectRepository.GetByHashAsync(ActiveBook.FileHash).Result;
            if (ti == null)
            {
                ProjectRepository.InsertAsync(ActiveBook).Wait();
            }
            else
            {
                ProjectRepository.UpdateAsync(ActiveBook).Wait();
            }



            // Registry records are saved only after every conversion above has used the registry.
            Simulator.ServiceClasses.PlaceholderData.SaveBindings(document.Registry.Records);

            // Finish is ignored by Worker_ProgressChanged, so the bar keeps its last width.
            // e.Result is then read by Worker_RunWorkerCompleted.
            worker.ReportProgress((int)ProgressCode.Finish);
            e.Result = file_container;
        }
        /// <summary>
        /// Builds a ScoreEntry from the header alone, using the same offset and field order as
        /// Worker_DoWork, without decoding any questions. It deletes ExtractedFilePath afterwards,
        /// so an import can't follow on the same extracted file. If reading throws, the delete is
        /// not reached.
        /// </summary>
        internal ScoreEntry ReadSummary()
		{//--- Var
			ScoreEntry ll_hf = null;
			App app = (App)Application.Current;
			//--- File Opening
			using (FileStream fs00 = new FileStream(ExtractedFilePath, FileMode.Open, FileAccess.ReadWrite))
			{
				//--- Блокируем файл для того, чтобы избежать случайного доступа во время чтения
				fs00.Lock(0, fs00.Length);

				//--- Позиционируемся на ранее записанное смещение начала данных
				fs00.Seek(951, SeekOrigin.Begin);

				//--- Голова файла
				string miLength = BinaryFileHelper.ReadPrefixedString(fs00);
				string miCompatitble = BinaryFileHelper.ReadPrefixedString(fs00);
				string miCheckSum = BinaryFileHelper.ReadPrefixedString(fs00);
				string miCheckSumReal = BinaryFileHelper.ReadPrefixedString(fs00);
				string miUserConfig = BinaryFileHelper.ReadPrefixedString(fs00);
				string miFileList = BinaryFileHelper.ReadPrefixedString(fs00);
				string miFileRelations = BinaryFileHelper.ReadPrefixedString(fs00);

				ExamInfo f00 = Newtonsoft.Json.JsonConvert.DeserializeObject<ExamInfo>(ValueConverter.Base64ToUtf8(miUserConfig));
				System.Collections.Generic.List<ExamDto> g00 = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<ExamDto>>(ValueConverter.Base64ToUtf8(miFileList));


				Int32 miCheckSum00 = ValueConverter.StringToInt(miCheckSum);
				Int32 miCheckSumReal00 = ValueConverter.StringToInt(miCheckSumReal);
                ll_hf = new Simulator.DataClasses.ScoreEntry();
                ll_hf.ExamNumber = f00.Number;
                ll_hf.ExamName = f00.Name;
                // The third header string is the question record count, as in Worker_DoWork.
                ll_hf.QuestionCount = miCheckSum00;
                ll_hf.ExamCount = g00.Count();
            }

            //--- Deleting file
            System.IO.File.Delete(ExtractedFilePath);


			return ll_hf;
		}
        /// <summary>
        /// Start resets the bar and Finish leaves it as it is. Any other value is taken as a
        /// percentage of the track width; for example, 25 on a 400-pixel track gives a width of
        /// 100.
        /// </summary>
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if ((int)ProgressCode.Start == e.ProgressPercentage)
                ImportPanel.LoadingOverlay.ProgressFill.Width = 0;
            else if ((int)(ProgressCode.Finish) == e.ProgressPercentage)
                return;
            else
                ImportPanel.LoadingOverlay.ProgressFill.Width = (ImportPanel.LoadingOverlay.ProgressTrack.ActualWidth * e.ProgressPercentage / 100.0);
        }
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            App app = (App)Application.Current;

            // A user cancel in DoWork also arrives here as Cancelled, so it shows the same failure
            // message as an exception.
            if (e.Cancelled || e.Error != null)
            {
                MessageBox.Show(Resources.TextFailedToLoadFile + ExamViewModel.Instance.FilePath, Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                ImportPanel.CancelLoading();
            }
            else
            {
                // Clearing the selection first means the next assignment always moves from null to
                // the new exam.
                ExamViewModel.Instance.SelectedCourse = null;
                ExamViewModel.Instance.SelectedCourse = e.Result as Exam;

                ExamViewModel.Instance.Config = new ExamFile(System.IO.Path.GetFileName(ExamViewModel.Instance.FileHash));
                ImportPanel.ShowLoadedExam();
            }
        }
	}
}
