/*
 * Reads a fixed-layout license string and checks it against a truncated SHA-256 value. The
 * constructor slices the text by position into a 5-digit hex id, a 12-digit yyyyMMddHHmm date, an
 * 8-character signature and a one-character type. It then recomputes the signature from the parsed
 * fields and throws when the two differ. A successfully constructed instance exposes the parsed
 * id, date and type.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Parses a license key string and validates its signature.
    /// </summary>
    [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.InheritanceDemand, Name = "FullTrust")]
    [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Name = "FullTrust")]
    public class LicenseKey
    {
        public LicenseType licenseType;
        public int id;
        public DateTime licenseDate;

        string signature = "";

        /// <summary>
        /// Layout by index is 0–4 id, 5–16 date, 17–24 signature and 25 type. Shorter strings make
        /// Substring throw, and non-numeric fields make the parses throw.
        /// </summary>
        public LicenseKey(String licenseString)
        {
            //public 5 Hex Number for identifieing the users id
            String idString = licenseString.Substring(0, 5);

            // For example, "0001A" gives id 26. The signature input uses this decimal form, not
            // the original hex text.
            id = int.Parse(idString, System.Globalization.NumberStyles.HexNumber);

            String dateString = licenseString.Substring(5, 12); // 12characters: yyyyMMddHHmm

            String years = dateString.Substring(0, 4);
            String months = dateString.Substring(4, 2);
            String days = dateString.Substring(6, 2);
            String hours = dateString.Substring(8, 2);
            String minutes = dateString.Substring(10, 2);

            // Seconds are fixed at 3, so the formatted date inside the signature input always ends
            // in :03.
            licenseDate = new DateTime(int.Parse(years), int.Parse(months), int.Parse(days), int.Parse(hours), int.Parse(minutes), 3);

            signature = licenseString.Substring(17, 8); // The signature is 8 chars long
            string licenceTypestr = licenseString.Substring(25, 1); // And a single char for the license type
            // Enum.Parse accepts a member name or a numeric string and throws for anything else.
            licenseType = (LicenseType)Enum.Parse(typeof(LicenseType),licenceTypestr);

            // For id 26 and type X, the hashed input is "26" + "yyyy-MM-ddTHH:mm:03" + "X". The
            // comparison is case-sensitive against uppercase hex, so a lowercase signature fails.
            if (calculateSignature(id + ""+licenseDate.ToString("yyyy-MM-ddTHH\\:mm\\:ss")+licenceTypestr) != signature)
                throw new Exception("Invalid licensestring given");
        }


       


        /// <summary>
        /// Returns the last 8 uppercase hex digits of the SHA-256 hash, which is the final 4 of its
        /// 32 bytes. Characters outside ASCII become '?' before hashing.
        /// </summary>
        private string calculateSignature(String input)
        {
            SHA256 shaM = System.Security.Cryptography.SHA256.Create();

            byte[] data = System.Text.Encoding.ASCII.GetBytes(input);

            byte[] result = shaM.ComputeHash(data);

            StringBuilder sb = new StringBuilder();

            for(int x= 0; x < result.Length; x++)
            {
                sb.Append(result[x].ToString("X2"));
            }
            String finStr = sb.ToString();
            return finStr.Substring(finStr.Length - 8, 8);
        }
    }
}
