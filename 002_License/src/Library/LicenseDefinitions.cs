/*
 * Holds the registry value names, salt and user texts shared by the license classes, plus the
 * hashing and date-coding helpers. Hash produces the integrity strings that License, LicenseType
 * and LicenseFeature compare. EncryptTime and DecryptTime turn license dates into the integers
 * that License stores in the registry and back.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace License.Library
{
    public static class LicenseDefinitions
    {
        #region Common
        /// <summary>
        /// A name only needs to be unique within one registry key. The license, its Type and
        /// Software subkeys and each feature subkey are separate keys, so "Color", "Id" and "Name"
        /// are reused across them.
        /// </summary>
        public const string REG_L_HASH = "Color";
        public const string REG_L_LICENSE = "License";
        public const string REG_L_ACTIVE = "Active";
        public const string REG_L_RUNS_UNTIL = "Color2";
        public const string REG_L_UPDATES_UNTIL = "Color3";

        #region Licensee
        public const string REG_L_CUSTOMER_NAME = "Name";
        public const string REG_L_CUSTOEMR_EMAIL = "Email";
        public const string REG_L_CUSTOMER_ID = "Id";
        #endregion

        public const string REG_L_V_MAJOR = "Major";
        public const string REG_L_V_MINOR = "Minor";
        public const string REG_L_V_PATCH = "Patch";
        public const string REG_L_V_REVISION = "Revision";

        public const string REG_L_TYPE = "Type";
        public const string REG_L_SOFTWARE = "Software";

        public const string REG_L_FEATURES = "Features";

        public const string REG_L_ERNEUERT = "Color4";
        #endregion

        #region License Type
        public const string REG_T_LICENSE_TYPE_ID = "Id";
        public const string REG_T_NAME = "Name";
        public const string REG_T_TIME_LIMITED = "TimeLimited";
        #endregion

        #region License Feature
        public const string REG_T_HASH = "Color";
        
        public const string REG_F_ID = "Id";
        public const string REG_F_LICENSE = "License";
        public const string REG_F_FEATURE_ID = "FeatureId";
        public const string REG_F_AMOUNT = "Amount";
        public const string REG_F_NAME = "Name";
        public const string REG_F_HASH = "Color";
        #endregion

        #region Software

        public const string REG_S_SOFTWARE_ID = "Id";
        public const string REG_S_NAME = "Name";
        public const string REG_S_HASH = "Color";

        #endregion

        public const int API_TRIES = 3;
        public const int API_ADD_DAYS_IF_UNAVAILABLE = 2;
        /// <summary>
        /// HASH_SALT is appended to every FetchHash input, so changing it makes every stored hash
        /// fail ValidateIntegrity.
        /// </summary>
        public const string HASH_SALT = "YOUR_HASH_SALT";

        #region Style Definitions
        public const string DEMO_REGISTER_TEXT = "Geben Sie Ihre Daten an, um eine Demo Lizenz anzufordern.";
        public const string FREE_REGISTER_TEXT =
            "Um die Software zu nutzen, müssen Sie sich einmal registrieren. Ihre Daten werde nur für die Zählung der aktivierten Lizenzen genutzt und die Lizenz kann so einfach auf eine Pro Version nach dem Kauf upgegraded werden. \r\nWenn sie eine Version vor der 4.0.0.0 besaßen müssen eine upgrade Lizenz kaufen und sich neu registrieren .\r\n";
        public const string DEMO_REGISTER_TITLE = "Demo anfordern";
        public const string FREE_REGISTER_TITLE = "Registrieren";

        #endregion

        /// <summary>
        /// Appends salt unless it is null or whitespace, then encodes the text as ASCII, where
        /// characters outside ASCII become '?'. It returns the SHA-256 digest as 64 uppercase hex
        /// characters.
        /// </summary>
        public static string Hash(string raw, string salt = null)
        {
            if (!string.IsNullOrWhiteSpace(salt))
            {
                raw += salt;
            }

            StringBuilder hash = new StringBuilder();
            using (SHA256 enc = SHA256.Create())
            {
                Byte[] result = enc.ComputeHash(Encoding.ASCII.GetBytes(raw));
                foreach (Byte b in result)
                    hash.Append(b.ToString("X2"));

                return hash.ToString();
            }
        }

        /// <summary>
        /// Turns the date part into an integer: the current culture's short date string with dots
        /// and commas removed, multiplied by 7. Under a dd.MM.yyyy culture this is the eight digits
        /// ddMMyyyy times 7, which stays below int.MaxValue. A short date that keeps other
        /// separators, such as '/' or spaces, makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public static int EncryptTime(DateTime endzeit)
        {
            return Convert.ToInt32(endzeit.ToShortDateString().Replace(".", "").Replace(",", "")) * 7;
        }

        /// <summary>
        /// Reverses EncryptTime by integer division by 7, restores one dropped leading zero and
        /// parses the digits as dd.MM.yyyy with the current culture; a stored 0 gives
        /// default(DateTime). Example: 8641969 / 7 = 1234567, padded to "01234567", becomes
        /// "01.23.4567". Month 23 makes Convert.ToDateTime throw, the catch swallows it, and
        /// DateTime.Now is returned.
        /// </summary>
        public static DateTime DecryptTime(int endzeit)
        {
            if (endzeit == 0)
            {
                return new DateTime();
            }

            endzeit = endzeit / 7;

            string endzeitString = endzeit.ToString();

            // Only one zero is added. A quotient of six or fewer digits leaves a string too short
            // for Substring(4, 4), which throws outside the try.
            if (endzeitString.Length < 8)
            {
                endzeitString = "0" + endzeitString;
            }
            string endzeitRefined = endzeitString.Substring(0, 2) + "." + endzeitString.Substring(2, 2) + "." + endzeitString.Substring(4, 4);
            DateTime result = DateTime.Now;
            try
            {
                result = Convert.ToDateTime(endzeitRefined);

            }
            catch (Exception)
            {

            }

            return result;
        }
    }
}
