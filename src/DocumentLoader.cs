/*
 * Loads a chosen file on a background worker and turns it into an importer object, picked by a
 * signature in the file's extracted content, for the main window to show. A file from outside the
 * data folder is first copied there under its MD5 hash and given a service record. The stored copy
 * is then copied to a temporary file, its first four bytes are checked and overwritten, and it is
 * extracted; the first 12 bytes of the first entry select one of five importer types. OnDoWork
 * sends real percentages or negative ProgressCode values through one progress channel, and
 * OnProgressChanged maps them onto the loading overlay. OnWorkerCompleted passes a result to
 * MainWindow or cancels loading, so MainWindow must be set before StartLoad.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using Simulator.DataClass.File_Formats.Version6;
using Simulator.DataClasses;
using Simulator.ServiceClasses;

namespace Simulator
{
    public class DocumentLoader
    {
        /// <summary>
        /// Created on the first access to Instance.
        /// </summary>
        static DocumentLoader instance;
        
        public static DocumentLoader Instance
        {
            get
            {
                if (instance == null) instance = new DocumentLoader();
                return instance;
            }
        }

        /// <summary>
        /// Must be assigned before StartLoad: the progress and completion handlers dereference it.
        /// </summary>
        public MainWindow MainWindow = null;

        /// <summary>
        /// The codes are negative so they cannot clash with real percentages from 0 to 100, which
        /// go through the same ReportProgress value.
        /// </summary>
        private enum ProgressCode
        {
            Start = -100,
            Finish = -200,
            ChangeStep = -300,
            UnknownError = -400,
            NoMemory = -500
        }

        public void EnsureDatabase()
        {
            // An existing database is opened and upgraded; a missing one is created empty and then
            // given its tables.
            if (File.Exists(AppPaths.DatabaseFilePath))
            {
                SqliteDatabase.Instance.Open(AppPaths.DatabaseFilePath);
                DatabaseSchema.Upgrade();
            }
            else
            {
                // Close releases the handle from File.Create before the database opens the file.
                File.Create(AppPaths.DatabaseFilePath).Close();
                SqliteDatabase.Instance.Open(AppPaths.DatabaseFilePath);
                DatabaseSchema.CreateTables();
            }
        }

        /// <summary>
        /// Each call makes a new worker and passes the file name as its argument. Its progress and
        /// completion handlers run on the context that started it.
        /// </summary>
        public void StartLoad(string fileName)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += OnDoWork;
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += OnProgressChanged;
            worker.RunWorkerCompleted += OnWorkerCompleted;
            worker.WorkerSupportsCancellation = true;
            worker.RunWorkerAsync(fileName);
        }

        void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled is set by OnDoWork when the file is missing or extraction fails.
            if (e.Cancelled)
            {
                MessageBox.Show(Properties.Resources.TextFailedToLoadFile + ExamViewModel.Instance.FilePath, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                MainWindow.CancelLoading();
            }
            else if (e.Result != null)
            {
                // Result is non-null only when a signature matched and an importer was built.
                MainWindow.ShowLoadedFile(e.Result);
            }
            else
            {
                // This covers a rejected header, an unknown format and caught exceptions, all of
                // which leave Result null.
                MainWindow.CancelLoading();
            }
        }

        void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A value that matches no code falls through to the last branch and is read as a
            // percentage.
            if (ProgressCode.Start == (ProgressCode)e.ProgressPercentage)
            {
                MainWindow.LoadingOverlay.ProgressFill.Width = 0;
            }
            else if (ProgressCode.UnknownError == (ProgressCode)e.ProgressPercentage)
            {
                MessageBox.Show(Properties.Resources.TextFailedToLoadFile + ExamViewModel.Instance.FilePath, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (ProgressCode.Finish == (ProgressCode)e.ProgressPercentage)
            {
                MainWindow.LoadingOverlay.ProgressFill.Visibility = Visibility.Collapsed;
            }
            else if (ProgressCode.NoMemory == (ProgressCode)e.ProgressPercentage)
            {
                // The failure was already reported; the bar is left as it is.
            }
            else
            {
                double trackWidth = MainWindow.LoadingOverlay.ProgressTrack.ActualWidth;
                // Example: 40 percent on a 250-pixel track gives a fill 100 pixels wide.
                MainWindow.LoadingOverlay.ProgressFill.Width = (e.ProgressPercentage * trackWidth) / 100d;
            }
        }

        public static int ComputePercent(int total, int current)
        {
            // Integer division truncates: total 3 and current 2 give 200 / 3 = 66. A total of 0
            // throws DivideByZeroException, and current * 100 overflows when current is above
            // int.MaxValue / 100.
            return ((current) * 100 / total);
        }

        public static string MakeUniqueFileName(string fileName)
        {
            string uniqueName = fileName;

            // Repository calls block on .Result. A name is unique when no project record has it.
            if (Repos.ProjectRepository.GetByNameAsync(uniqueName).Result != null)
            {
                List<string> parts = uniqueName.Split('.').ToList();

                int counter = 1;

                // Example: if "exam.v1.sim" is taken, parts become exam, v1, (1), sim, giving
                // "exam.v1.(1).sim". A name with no dot, such as "exam", becomes "(1).exam".
                parts.Insert(parts.Count - 1, "(" + counter++ + ")");

                uniqueName = string.Join(".", parts);
                while (Repos.ProjectRepository.GetByNameAsync(uniqueName).Result != null)
                {
                    // The counter slot is always second from the end, so each retry replaces it:
                    // "(2)", "(3)" and so on.
                    parts[parts.Count - 2] = "(" + counter++ + ")";
                    uniqueName = string.Join(".", parts);
                }
            }

            return uniqueName;
        }

        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            // Kept outside the try, so a failure can restore the folder and remove the temporary
            // files.
            string originalDirectory = Directory.GetCurrentDirectory(), tempFilePath = null, extractedFile = null;
            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;

                string filePath = e.Argument as string;

                // Completion sees Cancelled and shows the failed-load message as well, after this
                // not-found message.
                if (!File.Exists(filePath))
                {
                    MessageBox.Show(Properties.Resources.TextErrorFileNotFound, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                    e.Cancel = true;
                    worker.CancelAsync();
                    return;
                }

                // This is set early, so later failure messages can quote the user's path.
                ExamViewModel.Instance.FilePath = filePath;

                ServiceRecord record = null;

                // The paths are compared as exact strings, so a file counts as stored only if its
                // folder string equals DataFolder.
                if (Path.GetDirectoryName(filePath) != AppPaths.DataFolder)
                {
                    string fileHash = FileSystemHelper.Md5OfFile(filePath);
                    // Content that is already stored is not copied again. If no record exists for
                    // that hash, a new one is made.
                    if (!File.Exists(AppPaths.DataFilePath(fileHash)))
                    {
                        File.Copy(filePath, AppPaths.DataFilePath(fileHash));
                        record = new ServiceRecord
                        {
                            RecordId = Guid.NewGuid(),
                            FileHash = fileHash,
                            Name = MakeUniqueFileName(Path.GetFileName(filePath)),
                            SourcePath = filePath
                        };
                    }
                    else
                    {
                        ServiceRecord storedRecord = Repos.ProjectRepository.GetByHashAsync(fileHash).Result;
                        if (storedRecord == null)
                        {
                            record = new ServiceRecord
                            {
                                RecordId = Guid.NewGuid(),
                                FileHash = fileHash,
                                Name = MakeUniqueFileName(Path.GetFileName(filePath)),
                                SourcePath = filePath
                            };
                        }
                        else record = storedRecord;
                    }
                    // From here on, filePath names the stored copy, not the user's file.
                    filePath = AppPaths.DataFilePath(fileHash);
                }
                else
                {
                    // Files already in the data folder are looked up by their file name, used as
                    // the hash.
                    ServiceRecord existingRecord = Repos.ProjectRepository.GetByHashAsync(Path.GetFileName(filePath)).Result;
                    if (existingRecord == null)
                    {
                        record = new ServiceRecord
                        {
                            RecordId = Guid.NewGuid(),
                            FileHash = FileSystemHelper.Md5OfFile(filePath),
                            Name = Path.GetFileName(filePath),
                            SourcePath = filePath
                        };
                    }
                    else record = existingRecord;
                }

                // FilePath keeps the user's path, while these two hold the stored copy's hash and
                // path.
                ExamViewModel.Instance.FileHash = record.FileHash;
                ExamViewModel.Instance.StoredFilePath = filePath;

                // Start resets the progress fill to zero width.
                worker.ReportProgress((int)ProgressCode.Start);

                string tempFolder = Environment.GetEnvironmentVariable(StringHelpers.DecryptAes("COIkkPjTYrb001CayR0oig=="));
                // The temporary name joins decrypted fragments, a number taken from the current
                // time and the upper-case MD5 hex of the stored file's name.
                tempFilePath = tempFolder + StringHelpers.DecryptAes("Ev9GQhFAURR1q/h6r9ekDA==") + ValueConverter.DateTimeToNumber(DateTime.Now).ToString() + StringHelpers.DecryptAes("BHe4MJrPrexqhYq8xzts2A==") + ValueConverter.Md5Hex(Path.GetFileName(filePath)).ToUpper() + StringHelpers.DecryptAes("XcX/rYBrF9vwTfkGoYCzFw==");
                // File.Delete does nothing when the file is missing, so this only clears a
                // leftover file of the same name.
                File.Delete(tempFilePath);
                File.Copy(filePath, tempFilePath);

                // Extraction writes into the current directory, and the entry names it returns are
                // relative to it. The catch block puts the original back.
                Directory.SetCurrentDirectory(tempFolder);

                worker.ReportProgress(2);
                filePath = tempFilePath;

                // The header is rewritten below, so the copy must be writable even if it came out
                // read-only.
                File.SetAttributes(filePath, File.GetAttributes(filePath) & ~FileAttributes.ReadOnly);

                byte[] header = new byte[4];
                using (System.IO.FileStream headerStream = File.OpenRead(filePath))
                {
                    // If the file is shorter than four bytes, the unread header bytes stay zero.
                    headerStream.Read(header, 0, 4);
                    headerStream.Close();
                }
                string headerText = ValueConverter.BytesToUtf8(header);
                // A header matching one of the three decrypted strings is accepted as is. Any
                // other header must start with byte 81 or 69.
                if (!String.Equals(StringHelpers.DecryptAes("0J04Ynfwcb3snIzSRzXrAw=="), headerText) && !String.Equals(StringHelpers.DecryptAes("f8hnyHfJLuQWTx7kPgPN1w=="), headerText) && String.Equals(StringHelpers.DecryptAes("is0IC9WAFq4nWwdH4sqXgw=="), headerText) == false)
                {
                    if ((81 != header[0]) && (69 != header[0]))
                    {
                        worker.ReportProgress((int)ProgressCode.UnknownError);
                        return;
                    }
                    if (69 == header[0])
                    {
                        // Bytes 1 to 3 are read as decimal digits by subtracting 48. Example: 48,
                        // 48, 50 gives 0 + 0 + 2 = 2, which is accepted; anything but 1 or 2 is
                        // rejected.
                        int formatNumber = 100 * ((int)header[1] - 48) + 10 * ((int)header[2] - 48) + ((int)header[3] - 48);
                        if (1 != formatNumber && 2 != formatNumber)
                        {
                            worker.ReportProgress((int)ProgressCode.UnknownError);
                            return;
                        }
                    }
                }

                // Every accepted file gets these same four bytes at offset 0 before extraction.
                BinaryFileHelper.WriteBytesAt(tempFilePath, 0, new byte[] { 0b01010000, 0b01001011, 0b00000011, 0b00000100 });
                // Removes a sibling file, named by the temporary path plus a decrypted suffix, if
                // one is left over.
                FileSystemHelper.DeleteFileSafely(tempFilePath + StringHelpers.DecryptAes("DMw+y7hHs4udZK5+0y38KQ=="));

                extractedFile = "";
                try
                {
                    List<string> entries = ZipHelper.ExtractArchive(filePath, Directory.GetCurrentDirectory());
                    // Only the first entry is used; an empty archive gives null here.
                    extractedFile = entries.FirstOrDefault();
                }
                catch
                {
                    // Completion sees Cancelled and follows this message with the failed-load
                    // message.
                    MessageBox.Show(StringHelpers.DecryptAes("gZxLQn9SzsJ/xbFodvBF3XKDvi24J6e0+MRvSw47kNM0C2S43kT4kR0fGn56/epv"), Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                    e.Cancel = true;
                    return;
                }

                // Only the extracted file remains after this.
                File.Delete(filePath);

                using (FileStream extractedStream = new FileStream(extractedFile, FileMode.Open, FileAccess.ReadWrite))
                {
                    // The read of the 12-byte signature is done under a lock over the whole file.
                    extractedStream.Lock(0, extractedStream.Length);
                    string signature = BinaryFileHelper.ReadString(extractedStream, 12);
                    extractedStream.Unlock(0, extractedStream.Length);

                    // The first 12 bytes of the extracted file select the importer. If no
                    // signature matches, the file is of a newer format: the user is offered the
                    // latest version, Result stays null and loading is cancelled.
                    if (-1 != signature.IndexOf(StringHelpers.DecryptAes("jD/TjhWNI2qtbss65JzCHQ==")))
                    {
                        // Each importer gets the same four properties. WorkingDirectory is the
                        // directory from before the switch to the temporary folder.
                        FileImporter fileImporter = new FileImporter
                        {
                            ExtractedFilePath = extractedFile,
                            SourceFilePath = filePath,
                            WorkingDirectory = originalDirectory,
                            ActiveBook = record
                        };
                        e.Result = fileImporter;
                    }
                    else if (-1 != signature.IndexOf(StringHelpers.DecryptAes("gFE6It0yBvPxyq1gVoWgZg==")))
                    {
                        Simulator.DataClass.File_Formats.Version7.DocumentImporter documentImporter = new Simulator.DataClass.File_Formats.Version7.DocumentImporter
                        {
                            ExtractedFilePath = extractedFile,
                            SourceFilePath = filePath,
                            WorkingDirectory = originalDirectory,
                            ActiveBook = record
                        };
                        e.Result = documentImporter;
                    }
                    else if (-1 != signature.IndexOf(StringHelpers.DecryptAes("u5hSzXNhsYMDXFz76iTbsw==")))
                    {
                        Simulator.DataClass.File_Formats.Version8.ImportPage importPage = new Simulator.DataClass.File_Formats.Version8.ImportPage
                        {
                            ExtractedFilePath = extractedFile,
                            SourceFilePath = filePath,
                            WorkingDirectory = originalDirectory,
                            ActiveBook = record
                        };
                        e.Result = importPage;
                    }
                    else if (-1 != signature.IndexOf(StringHelpers.DecryptAes("1OFSqYalZItHcM/J/DiKXQ==")))
                    {
                        Simulator.DataClass.File_Formats.Version10.ProjectLoader projectLoader = new Simulator.DataClass.File_Formats.Version10.ProjectLoader
                        {
                            ExtractedFilePath = extractedFile,
                            SourceFilePath = filePath,
                            WorkingDirectory = originalDirectory,
                            ActiveBook = record
                        };
                        e.Result = projectLoader;
                    }
                    else if (-1 != signature.IndexOf(StringHelpers.DecryptAes("FCuzH6/i8OIEdm8ywfTS1A==")))
                    {
                        Simulator.DataClass.File_Formats.Version11.ProjectFileLoader projectFileLoader = new Simulator.DataClass.File_Formats.Version11.ProjectFileLoader
                        {
                            ExtractedFilePath = extractedFile,
                            SourceFilePath = filePath,
                            WorkingDirectory = originalDirectory,
                            ActiveBook = record
                        };
                        e.Result = projectFileLoader;
                    }
                    else
                    {
                        DialogService.PromptNewFileFormat();
                    }
                }
            }
            catch (Exception ex)
            {
                // The extracted file's name is relative to the temporary folder, so it goes first.
                FileSystemHelper.DeleteFileSafely(tempFilePath);
                FileSystemHelper.DeleteFileSafely(extractedFile);
                // The directory is restored before any message is shown.
                Directory.SetCurrentDirectory(originalDirectory);
                if (ex is OutOfMemoryException)
                {
                    MessageBox.Show("Insufficient Memory to Complete the Operation", Properties.Resources.AppName, MessageBoxButton.OK);
                    BackgroundWorker failedWorker = sender as BackgroundWorker;
                    // NoMemory makes the progress handler do nothing. Result stays null, so
                    // completion cancels loading.
                    failedWorker.ReportProgress((int)ProgressCode.NoMemory);
                    return;
                }
                // Any other failure is told as a file that failed to load.
                (sender as BackgroundWorker).ReportProgress((int)ProgressCode.UnknownError);
            }
        }
    }

}
