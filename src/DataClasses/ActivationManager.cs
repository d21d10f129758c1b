/*
 * Keeps the licence activation for the current Windows user and machine, backed by an encrypted
 * JSON file and a licensing web API. GetInstance creates one shared instance and loads the file.
 * LoadFromFile decrypts it with a key derived from Environment.UserName and drops the record if
 * its machine name differs from Environment.MachineName. ActivateAsync posts the email and product
 * key, fetches the resulting licence and writes it encrypted to ActivationFilePath, where later
 * loads read it back. The other static methods query the API at BaseUrl, and both static paths
 * must be set before anything runs.
 */
using Newtonsoft.Json;
using Simulator.ServiceClasses;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Simulator.DataClasses
{
    public class ActivationManager
    {
        public ActivationManager()
        {

        }


        /// <summary>
        /// Returns its argument unchanged; the string literals in this class are wrapped in it.
        /// </summary>
        private static string _L(string _l) { return _l; }
        /// <summary>
        /// Creates the shared instance and loads the file on the first call only; later calls
        /// return the same object without reloading, unlike IsActivated, which reloads on every
        /// read.
        /// </summary>
        public static ActivationManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ActivationManager();
                _instance.LoadFromFile();
            }

            return _instance;
        }

        public DateTime? ExpiresOn
        {
            get
            {
                // A missing record and an ExpiresAt of 0 both give null, so this property alone
                // cannot tell "not activated" from "no expiry".
                if (CurrentActivation == null || CurrentActivation.Activation.ExpiresAt == 0)
                    return null;
                // ExpiresAt is milliseconds since the Unix epoch; the offset is zero, so DateTime
                // is the UTC clock time with Kind Unspecified, e.g. 90000 is 1 minute 30 seconds
                // past the epoch.
                var timestamp = DateTimeOffset.FromUnixTimeMilliseconds(CurrentActivation.Activation.ExpiresAt);
                return timestamp.DateTime;
            }
        }

        public string GetActivationId()
        {
            if (CurrentActivation != null)
            {
                return CurrentActivation.ActivationId.ToString();
            }

            // With no activation the all-zero GUID string comes back instead of null;
            // ValidateActivationAsync(string) turns that id into a null result.
            var id = Guid.Empty;
            return id.ToString();
        }

        public string GetEncryptedActivationId()
        {
            if (CurrentActivation != null)
            {
                // The id is hashed in its hyphenated ToString form; with no activation the
                // all-zero GUID is hashed, so a hash is still returned.
                return ValueConverter.Md5Hex(CurrentActivation.ActivationId.ToString());
            }

            var id = Guid.Empty;
            return ValueConverter.Md5Hex(id.ToString());
        }

        public ActivationManager LoadFromFile()
        {
            // Cleared first so a missing file, a failed decrypt or unparsable JSON leaves
            // CurrentActivation null; the catch below swallows those errors.
            ClearActivation();

            try
            {
                if (File.Exists(ActivationFilePath))
                {
                    String text = "";
                    using (StreamReader sr = new StreamReader(ActivationFilePath))
                    {
                        text = sr.ReadToEnd();
                    }

                    // The key must match the derivation ActivateAsync uses when writing; the file
                    // is read with the key of whoever runs the program now.
                    string temp_user_name = Environment.UserName;
                    string key = StringHelpers.RepeatToLength(temp_user_name, 16);

                    CurrentActivation = JsonConvert.DeserializeObject<ActivationRecord>(AesCipher.DecryptString(text, key));

                    if (CurrentActivation != null)
                    {
                        // A record saved for another machine name is discarded in memory, but the
                        // file stays on disk.
                        if (Environment.MachineName != CurrentActivation.Activation.MachineName)
                            CurrentActivation = null;
                    }

                }
            }
            catch (Exception)
            {
            }

            return this;
        }

        /// <summary>
        /// Reads and decrypts the file on every access, so it sees writes or deletions made since
        /// the last load, at the cost of disk work each time.
        /// </summary>
        public bool IsActivated { get { LoadFromFile(); return (CurrentActivation != null); } }

        private void ClearActivation()
        {
            CurrentActivation = null;
        }

        /// <summary>
        /// Clears memory and deletes the file, so later loads also find no activation.
        /// </summary>
        public void Deactivate()
        {
            ClearActivation();
            FileSystemHelper.DeleteFileSafely(ActivationFilePath);
        }

        /// <summary>
        /// Runs the blocking GET on a pool thread and returns the licence for the id, or null when
        /// the request throws, the body does not parse or Success is false.
        /// </summary>
        public static Task<LicenseActivation> FetchActivationAsync(Guid activationId)
        {
            return Task.Run(() =>
            {
                try
                {
                    ApiClient client = new ApiClient("");
                    string responseText = client.GetAsync(BaseUrl + StringHelpers.DecryptAes(_L("Gg4J0/NqV6eGd3MOwaW41rjHuOj4UZlwTHa5suFW7Es=")) + activationId.ToString() + StringHelpers.DecryptAes(_L("FmgG2zFlSj711KsDbqeSgg==")), null).Result;



                    ApiResponse<LicenseActivation> response = JsonConvert.DeserializeObject<ApiResponse<LicenseActivation>>(responseText);
                    if (response != null && response.Success)
                    {
                        return response.Data;
                    }


                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

                return null;
            });
        }


        /// <summary>
        /// NoResponse when PostData returns null; Succeeded only after acceptance, a GUID reply, a
        /// fetched licence and a written file; codes from the server message on rejection; Unknown
        /// otherwise, including exceptions. CurrentActivation is not set; the next LoadFromFile or
        /// IsActivated picks up the new file.
        /// </summary>
        public static Task<ActivationResult> ActivateAsync(string email, string productKey, string productName, string machineName)
        {
            return Task.Run(() =>
            {
                try
                {
                    ApiClient client = new ApiClient("");


                    ActivationRequest request = new ActivationRequest(machineName, email, productKey, productName);



                    string responseText = client.PostData(BaseUrl + StringHelpers.DecryptAes(_L("Gg4J0/NqV6eGd3MOwaW41jfi7lj08XIWVEZK+aJ/FWw=")), JsonConvert.SerializeObject(request));


                    if (responseText == null)
                    {
                        return ActivationResult.Failed(ActivationResult.ActivationResultCode.NoResponse);
                    }


                    // Parsed first with an untyped Data only to read Success and Message, since
                    // Data is a string id on success and a device list in the already-used case.
                    ApiResponse<object> result = JsonConvert.DeserializeObject<ApiResponse<object>>(responseText);

                    if (result.Success)
                    {
                        ApiResponse<string> typed = JsonConvert.DeserializeObject<ApiResponse<string>>(responseText);


                        if (!String.IsNullOrEmpty(typed.Data))
                        {
                            // Data must be a GUID string; anything else makes the constructor
                            // throw, which the catch below reports as Unknown.
                            Guid id = new Guid(typed.Data);
                            string temp_user_name = Environment.UserName;
                            string key = StringHelpers.RepeatToLength(temp_user_name, 16);

                            // Blocks on the fetch inside this task; a null licence skips saving
                            // and ends in Unknown.
                            LicenseActivation info = FetchActivationAsync(id).Result;

                            if (info != null)
                            {
                                // The saved licence carries the machine name that LoadFromFile
                                // later compares with Environment.MachineName.
                                string save_info = JsonConvert.SerializeObject(new ActivationRecord()
                                {
                                    ActivationId = id,
                                    Activation = info,
                                    UserName = temp_user_name,
                                    AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                    CpuCount = Environment.ProcessorCount
                                });


                                save_info = AesCipher.EncryptString(save_info, key);




                                String Folder_Path = System.IO.Path.GetDirectoryName(ActivationFilePath);

                                // With no directory part in ActivationFilePath nothing is written
                                // and the result is Unknown.
                                if (!String.IsNullOrEmpty(Folder_Path))
                                {
                                    FileSystemHelper.EnsureDirectory(Folder_Path);
                                    FileSystemHelper.DeleteFileSafely(ActivationFilePath);

                                    System.IO.File.WriteAllText(ActivationFilePath, save_info);
                                    return ActivationResult.Succeeded();
                                }
                            }
                        }
                    }
                    else
                    {
                        // The server message is matched exactly, case-sensitively, against
                        // decrypted strings to choose a code; two different messages both map to
                        // SubscriptionNotFound.
                        if (StringHelpers.DecryptAes(_L("LxSUrRYcJ1rCKeUyooV8kozIBxzkzg+MiARe2SCEyZQ=")) == result.Message)
                        {
                            // Only this case reparses the body so the device list in Data goes
                            // back with the failure.
                            ApiResponse<List<DeviceInfo>> typed = JsonConvert.DeserializeObject<ApiResponse<List<DeviceInfo>>>(responseText);
                            return ActivationResult.Failed(ActivationResult.ActivationResultCode.DeviceAlreadyUsed, typed.Data
                            );

                        }
                        else if (StringHelpers.DecryptAes(_L("gDKTfPYyHoY7LIS1jYksLA==")) == result.Message)
                        {
                            return ActivationResult.Failed(ActivationResult.ActivationResultCode.NoActivationsLeft);
                        }
                        else if (StringHelpers.DecryptAes(_L("ZJcF1okhTrt0JiIVDhaWlQ==")) == result.Message)
                        {
                            return ActivationResult.Failed(ActivationResult.ActivationResultCode.SubscriptionNotFound);
                        }
                        else if (StringHelpers.DecryptAes(_L("qEQRLP4EHJ21h1pZyliUYJSK7Vk0AXGnp6JpZRKnhDc=")) == result.Message)
                        {
                            return ActivationResult.Failed(ActivationResult.ActivationResultCode.SubscriptionNotFound);
                        }


                        Console.WriteLine(result.Message);
                        return ActivationResult.Failed(ActivationResult.ActivationResultCode.Unknown);
                    }
                }
                catch (Exception)
                {
                    return ActivationResult.Failed(ActivationResult.ActivationResultCode.Unknown);
                }

                // Accepted, but no licence could be fetched or stored.
                return ActivationResult.Failed(ActivationResult.ActivationResultCode.Unknown);
            });



        }

        /// <summary>
        /// Parses the id and blocks on the Guid overload; an unparsable or all-zero id yields null
        /// here, whereas the Guid overload returns false for an all-zero id.
        /// </summary>
        public static Task<bool?> ValidateActivationAsync(string activationId, LicenseActivation activation)
        {
            return Task.Run(() =>
            {
                try
                {
                    Guid id = Guid.Empty;
                    if (Guid.TryParse(activationId, out id))
                    {
                        if (Guid.Empty != id)
                        {
                            return ValidateActivationAsync(id, activation).Result;
                        }
                    }

                }
                catch
                {

                }

                return default(bool?);
            });
        }


        /// <summary>
        /// Returns false without a request when the id is empty or no licence is given; otherwise
        /// posts the device, machine and subscription with a fixed platform name and returns Data,
        /// or null if anything throws or the body deserialises to null.
        /// </summary>
        public static Task<bool?> ValidateActivationAsync(Guid activationId, LicenseActivation activation)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (Guid.Empty == activationId || activation == null)
                    {
                        return (bool?)false;
                    }

                    LicenseCheckRequest userinfo =
                        new LicenseCheckRequest()
                        {
                            ActivationId = activationId,
                            HardwareId = activation.DeviceId,
                            DeviceName = activation.MachineName,
                            Subscription = activation.SubscriptionId,
                            Platform = _L("windows")
                        };


                    ApiClient client = new ApiClient("");


                    string url = BaseUrl + StringHelpers.DecryptAes(_L("61uk2CIr+RSBTYt73XwhzPXtzKjFge2gjzWh6uVEqIw="));

                    string responseText = client.PostData(url, JsonConvert.SerializeObject(userinfo));



                    ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(responseText);



                    if (response != null)
                    {
                        // Success is not consulted, so an unsuccessful reply still returns its
                        // Data, false when absent.
                        return response.Data;
                    }


                }
                catch (Exception)
                {
                }

                return default(bool?);
            });

        }
        /// <summary>
        /// Uses the in-memory record without reloading the file; null when none is loaded, the body
        /// is empty or Success is false.
        /// </summary>
        public Task<bool?> CheckActivationAsync()
        {
            return Task.Run(() =>
            {
                var retval = default(bool?);
                try
                {
                    if (CurrentActivation != null)
                    {
                        ApiClient client = new ApiClient("");

                        // Same prefix as FetchActivationAsync with a different suffix, and the
                        // plain, unhashed id between them.
                        string url = BaseUrl + StringHelpers.DecryptAes(_L("Gg4J0/NqV6eGd3MOwaW41rjHuOj4UZlwTHa5suFW7Es=")) + this.GetActivationId() + StringHelpers.DecryptAes(_L("FbphP6AjAEgCsN9K63izZA=="));

                        string responseText = client.GetAsync(url, new NameValueCollection()).Result;


                        if (!string.IsNullOrEmpty(responseText))
                        {


                            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(responseText);

                            if (response != null && response.Success)
                            {
                                retval = response.Data;
                            }
                        }

                    }
                }
                catch (Exception)
                {
                }

                return retval;
            });
        }

        /// <summary>
        /// Runs synchronously and blocks on the request; true only for a body of exactly "OK".
        /// Exceptions from the request happen before the try and reach the caller.
        /// </summary>
        public static bool IsServerReachable()
        {
            ApiClient client = new ApiClient("");
            // The current tick count as the d parameter makes each request URL differ.
            string response = client.GetAsync(BaseUrl + StringHelpers.DecryptAes(_L("C3MQScGmvX6JRgiqlKv8CXmN5ADCeiY36m/XI6HsWPc=")), new NameValueCollection() { { "d", DateTime.Now.Ticks.ToString() } }).Result;

            try
            {
                if (_L("OK") == response)
                    return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Null means not activated; public, so code outside this class can also replace it.
        /// </summary>
        public ActivationRecord CurrentActivation = null;
        /// <summary>
        /// Both default to empty; with an empty file path File.Exists is false and nothing loads.
        /// </summary>
        public static string ActivationFilePath = "";
        public static string BaseUrl = "";
        private static ActivationManager _instance = null;

    }

}
