using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

using Simulator.DataClasses;


namespace Simulator.ServiceClasses {
    public class UpdateChecker2 {
        public static void CheckForUpdates() {
            Task.Run(() => {
                try {
                    ReleaseInfo result = UpdateChecker.checkApplicationNewVersion(Properties.Resources.PublicAPI, Properties.Resources.AppCodeName, AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version).Result;
                    if (result != null) {
                        Version currentVersion = new Version(result.versionNumber);
                        if (currentVersion > AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version) {
                            string downloadedFileName = Path.Combine(AppPaths.ExamBaseFolder, Properties.Resources.AppCodeName.Replace(":", "-") + "_" + result.versionNumber + ".exe");
                            FileSystemHelper.EnsureDirectory(AppPaths.ExamBaseFolder);

                            if (File.Exists(downloadedFileName)) {
                                ExamViewModel.Instance.IsLoading = true;
                                ExamViewModel.Instance.Notes = downloadedFileName;
                                ExamViewModel.Instance.Summary = currentVersion.ToString();
                            } else {
                                string localFileDownload = Path.Combine(AppPaths.ExamBaseFolder, Properties.Resources.AppCodeName.Replace(":", "-") + "-update.zip");
                                // Get the object used to communicate with the server.
                                System.Net.WebClient wc = new System.Net.WebClient();
                                wc.DownloadFileCompleted += (sender, e) => {
                                    if (e.Error != null || e.Cancelled) return;
                                    List<string> extractFiles = ZipHelper.ExtractArchive(localFileDownload, AppPaths.ExamBaseFolder);
                                    string fileNeedCopyAndDelete = extractFiles.FirstOrDefault();

                                    if (!String.IsNullOrEmpty(fileNeedCopyAndDelete)) {
                                        FileSystemHelper.MoveFileSafely(Path.Combine(AppPaths.ExamBaseFolder, fileNeedCopyAndDelete), downloadedFileName);
                                    }
                                    FileSystemHelper.DeleteFileSafely(localFileDownload);

                                    ExamViewModel.Instance.IsLoading = true;
                                    ExamViewModel.Instance.Notes = downloadedFileName;
                                    ExamViewModel.Instance.Summary = currentVersion.ToString();
                                };
                                wc.DownloadFileAsync(new Uri(result.downloadUrl), localFileDownload);
                            }
                        } else {
                            string[] files = Directory.GetFiles(AppPaths.ExamBaseFolder, Properties.Resources.AppCodeName.Replace(":", "-") + "*.exe");
                            foreach (string file in files) {
                                FileSystemHelper.DeleteFileSafely(file);
                            }
                        }
                    }
                } catch {

                }
            });
        }
    }
}
