/*
 * Checks on a background task whether a newer release exists. If one does, it either reuses an
 * installer already saved under the exam base folder, or downloads a zip, extracts it and moves
 * the first extracted file to the versioned installer name. In both cases it then sets the exam
 * view model's update flag, path and version. If no newer version is reported, installers matching
 * the app's name prefix are deleted. Every exception is swallowed, so failures leave the update
 * state unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

using Simulator.DataClasses;


namespace Simulator.ServiceClasses {
    public class UpdateDownloader {
        public static void CheckForUpdates() {
            Task.Run(() => {
                try {
                    // Result blocks this thread-pool task until the check completes; a null result
                    // means there is nothing to do.
                    ReleaseInfo result = UpdateChecker.CheckApplicationNewVersion(Properties.Resources.PublicAPI, Properties.Resources.AppCodeName, AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version).Result;
                    if (result != null) {
                        Version latestVersion = new Version(result.versionNumber);
                        if (latestVersion > AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version) {
                            // Colons in the code name become dashes. For example, a code name of
                            // "ab:c" and version "2.1" give "ab-c_2.1.exe".
                            string downloadedFileName = Path.Combine(AppPaths.ExamBaseFolder, Properties.Resources.AppCodeName.Replace(":", "-") + "_" + result.versionNumber + ".exe");
                            FileSystemHelper.EnsureDirectory(AppPaths.ExamBaseFolder);

                            // An installer for this version already exists, so no download is
                            // needed.
                            if (File.Exists(downloadedFileName)) {
                                ExamViewModel.Instance.IsUpdateReady = true;
                                ExamViewModel.Instance.UpdateFilePath = downloadedFileName;
                                ExamViewModel.Instance.UpdateVersion = latestVersion.ToString();
                            } else {
                                string localFileDownload = Path.Combine(AppPaths.ExamBaseFolder, Properties.Resources.AppCodeName.Replace(":", "-") + "-update.zip");
                                // Get the object used to communicate with the server.
                                WebClient client = new WebClient();
                                // Runs when the asynchronous download ends. On an error or
                                // cancellation it returns early, leaving the update flags unset.
                                client.DownloadFileCompleted += (sender, e) => {
                                    if (e.Error != null || e.Cancelled) return;
                                    List<string> extractedFiles = ZipHelper.ExtractArchive(localFileDownload, AppPaths.ExamBaseFolder);
                                    string extractedFile = extractedFiles.FirstOrDefault();

                                    if (!String.IsNullOrEmpty(extractedFile)) {
                                        // Only the first extracted entry is used; if extraction
                                        // yields nothing, the flags are still set below.
                                        FileSystemHelper.MoveFileSafely(Path.Combine(AppPaths.ExamBaseFolder, extractedFile), downloadedFileName);
                                    }
                                    FileSystemHelper.DeleteFileSafely(localFileDownload);

                                    ExamViewModel.Instance.IsUpdateReady = true;
                                    ExamViewModel.Instance.UpdateFilePath = downloadedFileName;
                                    ExamViewModel.Instance.UpdateVersion = latestVersion.ToString();
                                };
                                client.DownloadFileAsync(new Uri(result.downloadUrl), localFileDownload);
                            }
                        } else {
                            // The current version is up to date, so leftover installers matching
                            // the "prefix*.exe" pattern, such as "ab-c_2.1.exe", are removed.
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
