using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Simulator.DataClasses;
using Simulator.Properties;
using System.Windows;

namespace Simulator.ServiceClasses
{
    public class ExamFileLoader
    {
        /**
         * Carga el quiz desde la caché del dispositivo o lo descarga del servidor remoto
         * @fileName: Nombre del archivo del quiz
         * @hash: Hash con el que se verifica el contenido
         * @showErrors: Muestra un mensaje si no es posible conectar con el servidor
         */
        public static Task<KeyPair> LoadExamAsync(string fileName, string hash, bool showErrors = true)
        {
            return Task.Run(() =>
            {
                KeyPair retval = null;
                try
                { // Absorber todos los errores asincrónicos
                    // The cache is read only with a valid license, because its encryption password
                    // comes from the activation.
                    if (ExamViewModel.Instance.RefreshLicense())
                    {
                        if (File.Exists(AppPaths.KeyFilePath(fileName)))
                        {
                            string content = File.ReadAllText(AppPaths.KeyFilePath(fileName));
                            try
                            {
                                // If decryption fails, the raw file text is kept and left to the
                                // hash check below, which decides whether it is used.
                                content = AesCipher.DecryptString(content, ActivationManager.GetInstance().GetEncryptedActivationId());
                            }
                            catch { }
                            if (KeyPair.VerifyHash(content, fileName, hash))
                                retval = new KeyPair(fileName, content); //Cadena json del quiz
                        }
                    }

                    if (retval == null)
                    { // No hay una caché válida del quiz
                        // Blocking on the download is acceptable here because the whole body
                        // already runs inside Task.Run.
                        retval = DownloadExamAsync(fileName, showErrors).Result;
                        if (retval != null && ExamViewModel.Instance.RefreshLicense())
                        { //Insertar la caché de descarga del quiz
                            // Only content that matches the hash is written, so the cache only
                            // ever holds content that passed this check.
                            if (KeyPair.VerifyHash(retval.PrivateKey, fileName, hash))
                            {
                                SaveExamCache(retval); //El quiz se cifra y se guarda en la caché
                            }
                        }
                    }
                }
                catch { }
                return retval;
            });
        }

        /**
         * Descarga un archivo del servidor remoto
         * @fileName: Nombre del archivo del quiz en el servidor remoto
         * @showErrors: Muestra un mensaje si no es posible conectar con el servidor
         */
        public static Task<KeyPair> DownloadExamAsync(string fileName, bool showErrors = true)
        {
            return Task.Run(() =>
            {
                try
                {
                    //Descargar el archivo del servidor
                    var client = new ApiClient("");
                    // The address is the activation id and the file name placed between two stored
                    // encrypted parts.
                    var url = StringHelpers.DecryptAes(@"NzLTEJeva9dLmJ/94u/seOSeSUFOydTvTBCzG3oLcwGAscR0CQ5pHYu88lojkFqc") + ActivationManager.GetInstance().GetActivationId() + StringHelpers.DecryptAes(@"g8LkkmfCrwNprQSr6PD1lw==") + fileName;
                    var content = client.GetAsync(url, null).Result;
                    if (content == null)
                    {
                        // This message box is shown from a pool thread, so it has no owner window.
                        if (showErrors)
                            MessageBox.Show(Resources.TextUnableToConnectToServer, Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return null;
                    }

                    KeyPair keyPair = JsonConvert.DeserializeObject<KeyPair>(content);

                    return keyPair;
                }
                catch (Exception ex)
                {
                    if (showErrors)
                        MessageBox.Show(ex.Message, Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return null;
            });
        }

        /**
         * Guarda el archivo en la caché del dispositivo
         */
        public static void SaveExamCache(KeyPair exam)
        {
            // PublicKey serves as the cache file name. Any IO or encryption failure is ignored and
            // just leaves no cache entry.
            try
            {
                FileSystemHelper.EnsureDirectory(AppPaths.KeysFolder);
                File.WriteAllText(AppPaths.KeyFilePath(exam.PublicKey), 
                    AesCipher.EncryptString(exam.PrivateKey, ActivationManager.GetInstance().GetEncryptedActivationId()));
            }
            catch { }
        }
    }
}
