/*
 * Tests ActivationManager's handling of the licence file and AppSettings persistence. Each licence
 * test points ActivationManager.ActivationFilePath at a new file under the test root before asking
 * GetInstance whether the product is activated.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Xunit;

namespace Simulator.Tests
{
    public class LicenseAndSettingsTests
    {
        /// <summary>
        /// The path is static, so it affects every later GetInstance call.
        /// </summary>
        private static string NewLicenceFile()
        {
            Directory.CreateDirectory(TestDatabase.Root);
            ActivationManager.ActivationFilePath = Path.Combine(TestDatabase.Root, Guid.NewGuid().ToString("N") + ".app");
            return ActivationManager.ActivationFilePath;
        }

        [Fact]
        public void LicenceIsRefusedWithNoFileACorruptFileOrAFileForAnotherMachine()
        {
            string path = NewLicenceFile();
            // No file at all: not activated.
            Assert.False(ActivationManager.GetInstance().IsActivated);

            // Text that cannot be decrypted or parsed: not activated.
            File.WriteAllText(path, "not a licence");
            Assert.False(ActivationManager.GetInstance().IsActivated);

            // A well-formed record is encrypted with AesCipher, so the machine-name mismatch is
            // the only cause of refusal.
            ActivationRecord record = new ActivationRecord { ActivationId = Guid.NewGuid(), Activation = new LicenseActivation { MachineName = Environment.MachineName + "-other" } };
            File.WriteAllText(path, AesCipher.EncryptString(JsonConvert.SerializeObject(record), StringHelpers.RepeatToLength(Environment.UserName, 16)));
            Assert.False(ActivationManager.GetInstance().IsActivated);
            // When not activated, the reported activation id is the empty Guid as a string.
            Assert.Equal(Guid.Empty.ToString(), ActivationManager.GetInstance().GetActivationId());
        }

        [Fact]
        public void DeactivatingRemovesTheLicenceFile()
        {
            string path = NewLicenceFile();
            // Any file content will do; Deactivate only has to delete the file.
            File.WriteAllText(path, "licence");
            ActivationManager.GetInstance().Deactivate();
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            // The data folder must exist before settings can be written.
            FileSystemHelper.EnsureDirectory(AppPaths.DataRootFolder);
            // No save is called, so the test relies on each property assignment being written to
            // disk.
            AppSettings before = AppSettings.Instance;
            before.Scale = 125;
            before.FileSortBy = AppSettings.FileSort.LAST_DATE;
            before.Theme = AppSettings.ThemeMode.Dark;

            // Loading a new instance replaces AppSettings.Instance, as the NotSame check below
            // confirms.
            new AppSettings().Load();

            Assert.NotSame(before, AppSettings.Instance);
            Assert.Equal(AppSettings.ThemeMode.Dark, AppSettings.Instance.Theme);
            Assert.Equal(125, AppSettings.Instance.Scale);
            // Reading the settings leaves every stored one on disk, the last one included.
            Assert.Equal(0, (int)JObject.Parse(File.ReadAllText(AppPaths.ConfigFilePath))["file_sort_by"]);
        }
    }
}
