using LansaRio;
using Newtonsoft.Json.Linq;
using TeltaVo.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text;
using static LansaRio.Common;
using static LansaRio.Devices.HardwareIDs;
using static LansaRio.Time.Tools;
using static TeltaVo.Properties.Resources;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Class offering methods to create licensekeys by a licensecode.
    /// </summary>
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class LicenseManagment
    {
        /// <summary>
        /// decryptKey reads this as bytes. Byte 0 is the bits per key character, bytes 1 and 2 are
        /// the start and step of the XOR sequence, and the bytes from index 3 on form the reorder
        /// table.
        /// </summary>
        private const string ORIGIN = "05910A040C0802070500060A030B0901";
        /// <summary>
        /// The file sits under AppDataPath, so installed and portable copies keep separate
        /// licenses.
        /// </summary>
        private static string LicenseFilePath { get { return Path.Combine(MainController.AppDataPath, "License.sbl"); } }

        public bool LastLoadedLicenseWasInvalid { get; private set; } = false;

        /// <summary>
        /// Currently active license
        /// </summary>
        public License ActiveLicense { get; private set; }

        /// <summary>
        /// This is re-evaluated against the clock on every read, so it can turn false while the
        /// program runs.
        /// </summary>
        public bool HasFullLicense { get { return ActiveLicense.IsFullLicense(); } }


        /// <summary>
        /// remaining full license days
        /// </summary>
        public int RemainingFullLicenseDays
        {
            get
            {
                if (!HasFullLicense)
                    return 0;
                if (ActiveLicense.Type != LicenseType.Annual_License)
                    return int.MaxValue;

                // TimeSpan.Days truncates, so 4 days 23 hours gives 4. Non-annual licenses return
                // int.MaxValue above, so "days left" checks never fire for them.
                var endDate = ActiveLicense.EndTime.Value;
                var now = DateTime.Now.ToUniversalTime();
                var fullDays = (endDate - now).Days;
                return fullDays;
            }
        }

        /// <summary>
        /// This is true only for an annual license past its end; the default free license gives
        /// false.
        /// </summary>
        public bool DidOldLicenseRanOut
        {
            get
            {
                return ActiveLicense.Type == LicenseType.Annual_License && !HasFullLicense;
            }
        }


        /// <summary>
        /// Removes license file
        /// </summary>
        public static void removeLicenseFile()
        {
            // File.Delete does not throw when the file is absent.
            File.Delete(LicenseFilePath);
        }


        /// <summary>
        /// Decrypt numeric key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="originString"></param>
        /// <returns></returns>
        private static string decryptKey(string key, string originString)
        {
            byte[] initials = hexStringToByteArray(originString);
            // Dashes only group the key and carry no value.
            string listOfKeys = key.Replace("-", string.Empty);

            List<byte> concatenatedList = new List<byte>();
            foreach (var character in listOfKeys)
            {
                concatenatedList.Add(getByteFromAscii(character));
            }

            byte[] trimmedList;
            // concatenate for 5 bit per sign
            trimmedList = concatenateBytes(concatenatedList.ToArray(), initials[0]);

            // GetRange throws when the key yields more bytes than the table holds after index 3;
            // createLicenseWithKey turns that into null.
            trimmedList = reorder(trimmedList, initials.ToList().GetRange(3, trimmedList.Length).ToArray());

            trimmedList = undecryptBytes(trimmedList, initials[1], initials[2]);
            // The result is uppercase hex without separators, as passed to LicenseKey.
            return BitConverter.ToString(trimmedList).Replace("-", string.Empty);
        }


        /// <summary>
        /// Does the decryption of the actual number (id)
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="startIndex"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        private static byte[] undecryptBytes(byte[] bytes, int startIndex = 0x91, int step = 0x0A)
        {
            var index = startIndex;
            List<byte> decryptedBytes = new List<byte>();
            foreach (var b in bytes)
            {
                // The index is decremented before use, so with the defaults 0x91 and 0x0A the
                // bytes are XORed with 0x87, 0x7D and so on. The cast keeps the low 8 bits, so the
                // sequence wraps past zero.
                var mirrored = mirrorBits(b);
                index -= step;
                byte val = (byte)(index ^ mirrored);
                decryptedBytes.Add(val);
            }

            return decryptedBytes.ToArray();
        }


        /// <summary>
        /// Gets first byte of numeric value
        /// </summary>
        /// <param name="c">The numeric value</param>
        /// <returns></returns>
        private static byte getByteFromAscii(char c)
        {
            // Digits map '1' to 0 and '9' to 8, while '0' wraps to 255. Lowercase letters continue
            // on from there, with 'a' as 9 and 'b' as 10. Any other character gives a wrapped
            // value.
            if (char.IsDigit(c))
            {
                var offset = Encoding.ASCII.GetBytes("0").First();
                return (byte)(Encoding.ASCII.GetBytes(c.ToString()).First() - offset - 1);
            }
            else
            {
                var offset = Encoding.ASCII.GetBytes("a").First();
                return (byte)(Encoding.ASCII.GetBytes(c.ToString()).First() - offset + 8 + 1);
            }
        }


        /// <summary>
        /// Concatenates bytes into lists (bitwise)
        /// </summary>
        /// <param name="ba">The bytes to concatenate</param>
        /// <param name="bitPerByte">Cut-off bits per byte</param>
        /// <returns></returns>
        private static byte[] concatenateBytes(byte[] ba, byte bitPerByte = 5)
        {
            List<byte> result = new List<byte>();
            // The low bitPerByte bits of each value are packed MSB first into a continuous bit
            // stream. The loop runs ba.Length * 5 times.
            for (int i = 0; i < ba.Length * 5; i++)
            {
                var currentByte = ba[i / bitPerByte];
                var currentBit = (byte)(bitPerByte - (i % bitPerByte) - 1);

                bool value = (((1 << currentBit) & currentByte) > 0);

                // A new output byte starts every 8 bits.
                if (i % 8 == 0) result.Add(0x00);
                byte destinationBit = (byte)(7 - (i % 8));
                byte set = 0x00;
                if (value)
                {
                    set = (byte)(1 << destinationBit);
                }
                result[result.Count - 1] |= set;
            }

            // The last output byte is always dropped, e.g. 8 characters give 40 bits, 5 bytes, of
            // which 4 are returned. Empty input makes GetRange(0, -1) throw.
            return result.GetRange(0, result.Count - 1).ToArray();
        }


        /// <summary>
        /// Reorders a byte-array due to another byte array with indexes
        /// </summary>
        /// <param name="ba">The array that should be sorted</param>
        /// <param name="order">Sort-index-array</param>
        /// <returns>The new sorted array</returns>
        private static byte[] reorder(byte[] ba, byte[] order = null)
        {
            if (order == null)
            {
                order = new byte[] {
                    04, 0x0C, 08, 02, 0x07, 05, 00, 06,
                    0x0A, 03, 0x0B, 0x09, 01
                };
            }

            byte[] result = new byte[ba.Length];

            for (int i = 0; i < ba.Length; i++)
            {
                // order[i] is the destination index of ba[i]. Entries must be distinct and below
                // ba.Length, or this throws or overwrites an earlier byte.
                result[order[i]] = ba[i];
            }


            return result;
        }


        /// <summary>
        /// Create a new License object by a license key
        /// </summary>
        /// <param name="key">The license key to create keyobject with</param>
        /// <returns>The license object to use</returns>
        public static License createLicenseWithKey(string key)
        {
            try
            {
                // Any failure while decoding or building the key yields null, so callers cannot
                // tell which step rejected it.
                return new License(new LicenseKey(decryptKey(key, ORIGIN)));
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Check whether license is valid
        /// </summary>
        /// <param name="license"></param>
        /// <returns></returns>
        public static bool checkLicense(License license)
        {
            DateTime? time = null;

            try
            {
                // Both a thrown error and a missing value surface as
                // MissingInternetConnectionException. ActivateLicenseKey does not catch it.
                time = GetNetworkUTCTime();
                if (!time.HasValue)
                    throw new Exception();
            }
            catch (Exception)
            {
                throw new MissingInternetConnectionException("Could not receive time from online time service");
            }

            // The key is accepted only while network time is between StartTime and StartTime plus
            // HOURS_TILL_OBSOLETE hours. With 1 hour, a key dated 10:00 works until 11:00.
            var startTimeTillActivation = license.StartTime.Value.AddHours(License.HOURS_TILL_OBSOLETE);

            if (startTimeTillActivation < time || license.StartTime.Value > time)
                return false;

            return true;
        }


        /// <summary>
        /// Activates license key
        /// </summary>
        /// <param name="key">the license key to activate</param>
        /// <returns>Whether key was activated</returns>
        public bool ActivateLicenseKey(string key)
        {
            // determine offline whether key is generally valid
            var lk = createLicenseWithKey(key);
            if (lk == null) return false;

            // determine online whether key has expired
            if (!checkLicense(lk)) return false;

            // ActiveLicense is set before the write. If writing throws, the new license stays
            // active in memory while the file is unchanged.
            ActiveLicense = lk;
            File.WriteAllText(LicenseFilePath, getLicenseString(lk, key));

            return true;
        }


        /// <summary>
        /// signiert licensegetTextVersio;
        /// </summary>
        /// <param name="license"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string getLicenseString(License license, string key)
        {
            // The signed text binds key, this computer's id, license id, start time and type. The
            // file fails verification on another computer or when any of these change.
            var text = license.getTextVersion(key + UniqueComputerId());

            var bytes = Encoding.UTF8.GetBytes(text);

            // A fresh 2048-bit key pair is created on every call; its public half is stored in the
            // file for verification.
            var provider = new RSACryptoServiceProvider(2048);

            var sh256 = SHA256.Create().ComputeHash(bytes);

            // The loader decodes this with hexStringToByteArray, so both helpers must agree on the
            // encoding.
            var signature = byteArrayToString(provider.SignHash(sh256, CryptoConfig.MapNameToOID("SHA256")));

            JObject jsonObj = license.getLicenseJsonObj();

            jsonObj.Add("signature", signature);
            jsonObj.Add("pubKey", provider.ToXmlString(false));
            jsonObj.Add("licenseKey", key);

            return jsonObj.ToString();
        }


        /// <summary>
        /// Initializes license management of current user. Loads already existing license(license-file)
        /// </summary>
        public LicenseManagment()
        {
            // A missing file and an unloadable one both end with the default free license. Only
            // the unloadable case sets LastLoadedLicenseWasInvalid.
            if (File.Exists(LicenseFilePath))
            {
                ActiveLicense = loadLicenseFromLicenseFile(LicenseFilePath);
                if (ActiveLicense == null)
                {
                    LastLoadedLicenseWasInvalid = true;
                }
            }

            if (!File.Exists(LicenseFilePath) || ActiveLicense == null)
                ActiveLicense = new License();
        }


        /// <summary>
        /// Loads license from sbl-(license file).
        /// </summary>
        /// <param name="FilePath">Path to licensefile</param>
        /// <returns>The loaded license or null if license could not be loaded.</returns>
        private static License loadLicenseFromLicenseFile(string FilePath)
        {
            try
            {
                return loadLicenseFromLicenseFileString(File.ReadAllText(FilePath));

            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Loads license from sbl-(license file) content.
        /// </summary>
        /// <param name="licenseJSON">Content of the licensefile</param>
        /// <returns>The loaded license or null if license could not be loaded.</returns>
        public static License loadLicenseFromLicenseFileString(string licenseJSON)
        {
            try
            {

                JObject givenLicenseFileJsonObj = JObject.Parse(licenseJSON);

                // Parsing happens before verification; constructor failures are caught below and
                // give null.
                License license = new License(givenLicenseFileJsonObj);

                // Verify signature
                var signatureHex = givenLicenseFileJsonObj["signature"].ToString();

                var pubKey = givenLicenseFileJsonObj["pubKey"].ToString();

                var originKey = givenLicenseFileJsonObj["licenseKey"].ToString();

                // The text must be rebuilt exactly as getLicenseString builds it, or verification
                // fails.
                var licenseText = license.getTextVersion(originKey + UniqueComputerId());

                var licenseBytes = Encoding.UTF8.GetBytes(licenseText);

                var sha = SHA256.Create();

                var shaH = sha.ComputeHash(licenseBytes);

                RSACryptoServiceProvider verificationProvider = new RSACryptoServiceProvider(2048);
                // Verification uses the public key stored in the same file.
                verificationProvider.FromXmlString(pubKey);

                var signatureBytes = hexStringToByteArray(signatureHex);

                var verified = verificationProvider.VerifyHash(shaH, CryptoConfig.MapNameToOID("SHA256"), signatureBytes);


                if (!verified)
                    return null;

                return license;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
