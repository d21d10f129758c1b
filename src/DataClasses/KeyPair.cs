/*
 * Holds a public and private key in PEM-style text under JSON keys public_key and private_key. It
 * also offers a static check of a derived string against an expected value.
 */
using Simulator.ServiceClasses;
using Newtonsoft.Json;
using System;

namespace Simulator.DataClasses
{
    public class KeyPair
    {
        #region rule = "^\\-{5}BEGIN PUBLIC KEY\\-{5}\\s{1}.{460}\\s{1}\\-{5}END PUBLIC KEY\\-{5}$"

        [JsonProperty(PropertyName = "public_key")]
        public string PublicKey { get; set; }

        #endregion

        #region rule = "^\\-{5}BEGIN PRIVATE KEY\\-{5}\\s{1}.{1700}\\s{1}\\-{5}END PRIVATE KEY\\-{5}$"

        [JsonProperty(PropertyName = "private_key")]
        public string PrivateKey { get; set; }

        #endregion

        #region public KeyPair(string publicKey = "", string privateKey = "")
        public KeyPair(string publicKey = "", string privateKey = "")
        {
            this.PublicKey = publicKey;
            this.PrivateKey = privateKey;
        }

        #endregion

        #region public static bool VerifyHash(string source, string expected, string reference)
        public static bool VerifyHash(string source, string expected, string reference)
        {
            // The string.Equals overload used here compares strings ordinally. It is true only
            // when StringHelpers.AbsDiffCharCodes(source, reference) gives exactly the expected
            // string.
            if (string.Equals(StringHelpers.AbsDiffCharCodes(source, reference), expected) == true) return true; else return false;
        }

        #endregion
    }
}   
