/*
 * Imports a list of exam files in the background while this window shows progress. Window_Loaded
 * starts a BackgroundWorker whose DoWork walks FilePaths and reports each file name. Files already
 * in the data folder, or already stored under the MD5 hash of their contents, are skipped. New
 * ones are copied there and registered as a ServiceRecord when ImportFileAsync returns a summary.
 * ImportFileAsync copies the file to a temporary name, checks its four-byte header, rewrites that
 * header as a ZIP signature, extracts it and picks a reader from the extracted file's signature.
 * The window closes when the worker finishes, after showing any error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ICSharpCode.SharpZipLib.Zip;
using Simulator.DataClass.File_Formats.Version10;
using Simulator.DataClass.File_Formats.Version11;
using Simulator.DataClass.File_Formats.Version6;
using Simulator.DataClass.File_Formats.Version7;
using Simulator.DataClass.File_Formats.Version8;
using Simulator.DataClasses;
using Simulator.Repos;
using Simulator.ServiceClasses;

namespace Simulator.Windows {
    /// <summary>
    /// Interaction logic for ImportProgressWindow.xaml
    /// </summary>
    public partial class ImportProgressWindow : Window {
        /// <summary>
        /// Must be set before the window loads, since Window_Loaded reads its Count to size the
        /// progress bar.
        /// </summary>
        public List<string> FilePaths{ get; set; }
        public static App CurrentApp{ get { return (App)Application.Current; } }
        
        public ImportProgressWindow() {
            InitializeComponent();
        }
        
        private void Window_Loaded(System.Object sender, RoutedEventArgs e) {
            this.progressBar.Value = 0;
            // The bar counts files rather than percent: with 4 files, Maximum is 4 and each report
            // moves the bar one step.
            this.progressBar.Maximum = this.FilePaths.Count;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
            worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            // DoWork runs on a pool thread, while ProgressChanged and RunWorkerCompleted are
            // raised on the UI thread that called RunWorkerAsync, so only those handlers touch
            // controls.
            worker.RunWorkerAsync();
        }
        
        /// <summary>
        /// Sent as the UserState of each progress report.
        /// </summary>
        public class ImportProgressInfo {
            
            public string FileName { get; set; }
            
            public int FileIndex { get; set; }
            
            public int FileCount { get; set; }
        }
        
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            ImportProgressInfo info = e.UserState as ImportProgressInfo;
            this.currentFileText.Text = info.FileName;
            // ProgressPercentage carries the 1-based file index, which never exceeds Maximum.
            this.progressBar.Value = e.ProgressPercentage;
        }
        
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // A failure that stopped the loop is told; the files after it were not imported.
            if (e.Error != null) MessageBox.Show(e.Error.Message, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
            Close();
        }
        
        private void Worker_DoWork(object sender, DoWorkEventArgs e) {
            BackgroundWorker worker = sender as BackgroundWorker;
            int index = 0;
            foreach (string filePath in this.FilePaths) {
                // The index is incremented before the report, so the first file reports 1 and the
                // last reports FilePaths.Count.
                worker.ReportProgress(++index, new ImportProgressInfo() { FileIndex = index, FileName = Path.GetFileName(filePath), FileCount = this.FilePaths.Count });
                ScoreEntry entry = null;
                // Files already inside the data folder are skipped by an exact string comparison
                // of directory paths.
                if (Path.GetDirectoryName(filePath) != AppPaths.DataFolder) {
                    // The stored copy is named by the MD5 of the contents, so identical contents
                    // already imported under any file name are skipped.
                    String hash = FileSystemHelper.Md5OfFile(filePath);
                    if (!File.Exists(AppPaths.DataFilePath(hash))) {
                        // The copy is made before the format check. A file that fails to import
                        // has its hashed copy removed, so a later attempt is not skipped.
                        File.Copy(filePath, AppPaths.DataFilePath(hash));
                        // The worker thread blocks on the import; ImportFileAsync returns null on
                        // failure instead of throwing.
                        entry = ImportFileAsync(filePath).Result;
                        if (entry != null) {
                            // DocumentLoader makes the display name unique, Score starts at 0, and
                            // the counts, exam number and exam name come from the summary. Wait
                            // keeps inserts in file order, and an insert failure ends the loop.
                            ProjectRepository.InsertAsync(new ServiceRecord() { RecordId = Guid.NewGuid(), FileHash = hash, Name = DocumentLoader.MakeUniqueFileName(System.IO.Path.GetFileName(filePath)), SourcePath = filePath, QuestionCount = entry.QuestionCount, ExamCount = entry.ExamCount, Score = 0, ExamNumber = entry.ExamNumber, ExamName = entry.ExamName }).Wait();
                        }
                        else FileSystemHelper.DeleteFileSafely(AppPaths.DataFilePath(hash));
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns null on any failure. The process-wide current directory is changed in this
        /// method, and the catch restores it and removes the temporary files.
        /// </summary>
        private Task<ScoreEntry> ImportFileAsync(string sourcePath) => Task.Run<ScoreEntry>(() => {
            // Saved so that both the success path and the catch can restore the current directory.
            String currentDirectory = Directory.GetCurrentDirectory(), tempFile = null, extractedFile = null;
            try {
                ScoreEntry entry = null;
                ServiceRecord record = null;
                // Check File Format
                // First Step
                String tempFolder = AppPaths.ExamBaseFolder;
                // A fresh GUID name with a .~tmp extension keeps repeated imports from reusing one
                // temporary file.
                tempFile = Path.Combine(AppPaths.ExamBaseFolder, Guid.NewGuid().ToString() + ".~tmp");
                FileSystemHelper.EnsureDirectory(tempFolder);
                File.Delete(tempFile);
                File.Copy(sourcePath, tempFile);
                // Directory.GetCurrentDirectory below then returns this folder, which is where the
                // archive is extracted.
                Directory.SetCurrentDirectory(tempFolder);
                // The read-only flag may come over with File.Copy, so it is cleared before the
                // header is overwritten and the file deleted.
                File.SetAttributes(tempFile, File.GetAttributes(tempFile) & (~FileAttributes.ReadOnly));
                byte[] header = new byte[4];
                using (var file = File.OpenRead(tempFile)) {
                    // A file shorter than four bytes leaves the remaining header bytes at zero.
                    file.Read(header, 0, 4);
                    file.Close();
                }

                String headerText = ValueConverter.BytesToUtf8(header);
                // The header passes if its UTF-8 text equals any of three decrypted markers;
                // otherwise its first byte must be 0x51 or 0x45, and anything else throws into the
                // catch.
                if (!String.Equals(StringHelpers.DecryptAes("0J04Ynfwcb3snIzSRzXrAw=="), headerText) &&
                    !String.Equals(StringHelpers.DecryptAes("f8hnyHfJLuQWTx7kPgPN1w=="), headerText) &&
                    !String.Equals(StringHelpers.DecryptAes("is0IC9WAFq4nWwdH4sqXgw=="), headerText)) {
                    if (0x51 != header[0] && 0x45 != header[0]) throw new Exception();
                    if (0x45 == header[0]) {
                        // For 0x45 the next three bytes are read as ASCII digits: 0x30 0x30 0x32
                        // gives 0*100 + 0*10 + 2 = 2 and is accepted, while 0x30 0x30 0x33 gives 3
                        // and is rejected.
                        int formatVersion = 100 * (header[1] - 48) + 10 * (header[2] - 48) + header[3] - 48;
                        if (1 != formatVersion && 2 != formatVersion) throw new Exception();
                    }
                }
                // Second Step
                BinaryFileHelper.WriteBytesAt(tempFile, 0, new byte[] { 0x50, 0x4b, 0x3, 0x4 });
                // A leftover file named as the temporary file plus a decrypted suffix is removed
                // before extraction.
                FileSystemHelper.DeleteFileSafely(tempFile + StringHelpers.DecryptAes("DMw+y7hHs4udZK5+0y38KQ=="));
                extractedFile = "";
                try {
                    // Only the first extracted entry is used; an empty archive gives null, the
                    // FileStream below then throws, and the catch returns null.
                    var extractedFiles = ZipHelper.ExtractArchive(tempFile, Directory.GetCurrentDirectory());
                    extractedFile = extractedFiles.FirstOrDefault<string>();
                }
                catch (Exception exc) {
                    // The extraction error is shown to the user and then thrown again to the outer
                    // catch, which cleans up.
                    MessageBox.Show(StringHelpers.DecryptAes("gZxLQn9SzsJ/xbFodvBF3XKDvi24J6e0+MRvSw47kNM0C2S43kT4kR0fGn56/epv"), Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Hand);
                    throw exc;
                }
                // The temporary copy is not needed once its contents are extracted.
                File.Delete(tempFile);

                using (var stream = new FileStream(extractedFile, FileMode.Open, FileAccess.ReadWrite)) {
                    stream.Lock(0, stream.Length);
                    // The first 12 bytes are read as a string, and each reader's decrypted marker
                    // is searched for in turn; the first one found picks the reader.
                    String signature = BinaryFileHelper.ReadString(stream, 12);
                    stream.Unlock(0, stream.Length);
                    stream.Close();
                    // If no signature matches, entry stays null and the caller registers nothing.
                    if (-1 != signature.IndexOf(StringHelpers.DecryptAes("jD/TjhWNI2qtbss65JzCHQ=="))) {
                        // Each reader gets the same inputs: the extracted file, the temporary
                        // file's path, the saved working directory and a record that is still
                        // null.
                        FileImporter importer = new FileImporter() { ExtractedFilePath = extractedFile, SourceFilePath = tempFile, WorkingDirectory = currentDirectory, ActiveBook = record };
                        entry = importer.ReadSummary();
                    }
                    else if (-1 != signature.IndexOf(StringHelpers.DecryptAes("gFE6It0yBvPxyq1gVoWgZg=="))) {
                        DocumentImporter importer = new DocumentImporter() { ExtractedFilePath = extractedFile, SourceFilePath = tempFile, WorkingDirectory = currentDirectory, ActiveBook = record };
                        entry = importer.ReadFileSummary();
                    }
                    else if (-1 != signature.IndexOf(StringHelpers.DecryptAes("u5hSzXNhsYMDXFz76iTbsw=="))) {
                        ImportPage importer = new ImportPage() { ExtractedFilePath = extractedFile, SourceFilePath = tempFile, WorkingDirectory = currentDirectory, ActiveBook = record };
                        entry = importer.ReadSummary();
                    }
                    else if (-1 != signature.IndexOf(StringHelpers.DecryptAes("1OFSqYalZItHcM/J/DiKXQ=="))) {
                        ProjectLoader importer = new ProjectLoader() { ExtractedFilePath = extractedFile, SourceFilePath = tempFile, WorkingDirectory = currentDirectory, ActiveBook = record };
                        entry = importer.ReadProjectSummary();
                    }
                    else if (-1 != signature.IndexOf(StringHelpers.DecryptAes("FCuzH6/i8OIEdm8ywfTS1A=="))) {
                        ProjectFileLoader importer = new ProjectFileLoader() { ExtractedFilePath = extractedFile, SourceFilePath = tempFile, WorkingDirectory = currentDirectory, ActiveBook = record };
                        entry = importer.ReadProjectSummary();
                    }
                }
                // On success the extracted file is removed and the current directory restored
                // before the summary is returned.
                FileSystemHelper.DeleteFileSafely(extractedFile);
                Directory.SetCurrentDirectory(currentDirectory);
                return entry;
            }
            catch (Exception ex) {
                // The extracted file's name is relative to the temporary folder, so it goes first.
                FileSystemHelper.DeleteFileSafely(tempFile);
                FileSystemHelper.DeleteFileSafely(extractedFile);
                Directory.SetCurrentDirectory(currentDirectory);
                // Only the message is written to standard error; the null result makes the caller
                // delete its hashed copy.
                Console.Error.WriteLine(ex.Message);
                return null;
            }
        });
    }
}
