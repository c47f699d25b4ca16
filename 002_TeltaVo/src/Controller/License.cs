using Newtonsoft.Json.Linq;
using TeltaVo.Exceptions;
using System;
using System.Globalization;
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
    /// Class representing a license of TeltaVo
    /// </summary>
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class License : IEquatable<License>
    {
        /// <summary>
        /// Contains the id of this license.
        /// </summary>
        public int Id { get; private set; }


        /// <summary>
        /// Type of this license.
        /// </summary>
        public LicenseType Type { get; private set; }


        /// <summary>
        /// Contains the time the license was activated.
        /// </summary>
        public DateTime? StartTime { get; private set; }


        /// <summary>
        /// Contains the endtime for this license.
        /// </summary>
        public DateTime? EndTime { get; private set; }


        /// <summary>
        /// Determines wether the program should run at full capacity with this license or in freeversion restricted mode.
        /// </summary>
        /// <param name="now">The current time</param>
        /// <returns><c>true</c> if license count for full capacity, <c>false</c> if license counts for free restricted version.</returns>
        public bool IsFullLicense(DateTime? now = null)
        {
            // Lifetime and developer licenses count as full whatever their dates, so they return
            // before the date fields, which may be null, are read.
            if (Type == LicenseType.LiveTime_License || Type == LicenseType.Developer_License)
                return true;
            if (!now.HasValue)
                now = DateTime.Now;

            // else license type is annual
            if (!EndTime.HasValue || !StartTime.HasValue)
                return false;

            // The current time, local by default, is converted to UTC before comparing; the
            // license is no longer full at the exact EndTime instant.
            var tEndTime = EndTime.Value;
            return now.Value.ToUniversalTime() < tEndTime;
        }


        /// <summary>
        /// Uninitialized default license with no StartTime, and no EndTime set, declared as free_license.
        /// Thus IsFullLicense() is false.
        /// </summary>
        public License()
        {
            // An id of -1 marks "no license"; easyToReadStringVersion prints "-" for any negative
            // id.
            Id = -1;
            StartTime = null;
            EndTime = null;
            Type = LicenseType.Free_License;
        }


        /// <summary>
        /// Instantiates new license from LicenseKey-Object.
        /// </summary>
        /// <param name="lk">An valid LicenseKey with ISO.8601-Date</param>
        public License(LicenseKey lk)
        {
            // EndTime is always StartTime plus one calendar year, e.g. 1 March gives 1 March of
            // the next year and 29 February gives 28 February.
            StartTime = lk.licenseDate;
            EndTime = StartTime.Value.AddYears(1);

            Id = lk.id;
            Type = lk.licenseType;
        }


        /// <summary>
        /// Instantiates new license from JSON-Object.
        /// </summary>
        /// <param name="obj"></param>
        public License(JObject obj)
        {
            // The key names must match those written by getLicenseJsonObj. A missing key throws
            // NullReferenceException and an unknown type name throws ArgumentException; the
            // loaders turn both into a null license.
            Id = obj["id"].ToObject<int>();

            StartTime = DateTime.Parse(obj["ActivationTime"].ToString(), CultureInfo.InvariantCulture);

            EndTime = DateTime.Parse(obj["EndingTime"].ToString(), CultureInfo.InvariantCulture);

            Type = (LicenseType)Enum.Parse(typeof(LicenseType), obj["Type"].ToString());
        }


        /// <summary>
        /// Create json-object representing this license
        /// </summary>
        /// <returns>The json-object</returns>
        public JObject getLicenseJsonObj()
        {
            var castMe = this;

            JObject jretObj = new JObject() { { "id", castMe.Id } };

            jretObj.Add("ActivationTime", castMe.StartTime.Value.ToString(CultureInfo.InvariantCulture));

            // EndingTime is derived from StartTime, not taken from EndTime, so a stored license
            // always spans exactly one year.
            jretObj.Add("EndingTime", castMe.StartTime.Value.AddYears(1).ToString(CultureInfo.InvariantCulture));

            jretObj.Add("Type", Enum.GetName(typeof(LicenseType), castMe.Type));

            return jretObj;
        }


        /// <summary>
        /// Get string-text representation of license
        /// </summary>
        /// <param name="prefix">Prefix for string</param>
        /// <returns>The text-representation of license</returns>
        public string getTextVersion(string prefix = "")
        {
            // This text is what gets signed and later re-verified. Changing its layout or culture
            // makes every existing license file fail verification. It throws
            // InvalidOperationException when StartTime is null, as on the default license.
            return prefix + Id + StartTime.Value.ToString(CultureInfo.InvariantCulture) + Type;
        }


        /// <summary>
        /// Creates string version of license that is easy to read.
        /// </summary>
        /// <returns>The easy to read string version of license.</returns>
        public string easyToReadStringVersion()
        {
            var builder = new System.Text.StringBuilder();

            builder.Append("TeltaVo (v. ").Append(Properties.Resources.Version).Append(") license info:");
            builder.AppendLine();

            builder.Append("\nLicense type:        ").Append(Enum.GetName(typeof(LicenseType), Type));
            builder.Append("\nLicense id:          ").Append(Id >= 0 ? Id.ToString() : "-");
            // Times are shown in the user's local zone.
            builder.Append("\nTime of activation:  ").Append(!StartTime.HasValue ? "-" : StartTime.Value.ToLocalTime().ToString());
            builder.Append("\nExpiration date:     ").Append(!EndTime.HasValue ? "-" : EndTime.Value.ToLocalTime().ToString());

            return builder.ToString();
        }


        /// <summary>
        /// Equals-method comparing with another license.
        /// </summary>
        /// <param name="other">Another licence-object</param>
        /// <returns>Wheter the licenses are the same</returns>
        public bool Equals(License other)
        {
            // Equality ignores EndTime and reads StartTime.Value, so this instance must have a
            // start time.
            return Id == other.Id && StartTime.Value.Equals(other.StartTime) && Type == other.Type;
        }


        /// <summary>
        /// Hour till the obsolete license token is long valid.
        /// </summary>
        public static int HOURS_TILL_OBSOLETE = 1;
    }

}
