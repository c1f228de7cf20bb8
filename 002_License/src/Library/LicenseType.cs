/*
 * Describes the kind of license: an id, a name and a time-limited flag, stored in the Type subkey
 * of a license. Write stores these values and a salted hash of the id and name, and Read loads
 * them with the stored hash. ValidateIntegrity compares the stored and recomputed hashes, and
 * IsFree classifies the type by its id.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;
using License.Library.Exceptions;
using Microsoft.Win32;

namespace License.Library
{
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class LicenseType
    {
        #region Properties

        [JsonPropertyName("license_type_id")]
        public int LicenseTypeId { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;

        [JsonPropertyName("time_limited")]
        public bool TimeLimited { get; set; }

        [JsonIgnore]
        public string Hash { get; set; } = string.Empty;
        #endregion

        #region Private Functions

        /// <summary>
        /// Only LicenseTypeId and Name go into the hash; TimeLimited is written and read but not
        /// part of it.
        /// </summary>
        internal string FetchHash()
        {
            StringBuilder hash = new StringBuilder();
            hash.Append(LicenseTypeId);
            hash.Append(Name);

            return LicenseDefinitions.Hash(hash.ToString(), LicenseDefinitions.HASH_SALT);
        }


        #endregion

        #region Data

        #region Write

        public void Write(RegistryKey key)
        {
            RegistryManager regSystem = new RegistryManager(key);

            regSystem.WriteValue(LicenseTypeId, LicenseDefinitions.REG_T_LICENSE_TYPE_ID);
            regSystem.WriteValue(Name, LicenseDefinitions.REG_T_NAME);
            regSystem.WriteValue(TimeLimited, LicenseDefinitions.REG_T_TIME_LIMITED);

            // Stored under "Color", which equals REG_T_HASH read back by Read.
            Hash = FetchHash();
            regSystem.WriteValue(Hash, "Color");
        }

        #endregion

        #region Read

        /// <summary>
        /// Missing values default to 0, an empty string and false. An empty hash later fails
        /// ValidateIntegrity.
        /// </summary>
        public static LicenseType Read(RegistryKey key)
        {
            RegistryManager regSystem = new RegistryManager(key);
            LicenseType type = new LicenseType();

            type.LicenseTypeId = Convert.ToInt32(regSystem.GetValue(LicenseDefinitions.REG_T_LICENSE_TYPE_ID) ?? 0);
            type.Name = regSystem.GetValue(LicenseDefinitions.REG_T_NAME)?.ToString() ?? String.Empty;
            type.TimeLimited = Convert.ToBoolean(regSystem.GetValue(LicenseDefinitions.REG_T_TIME_LIMITED) ?? false);
            type.Hash = regSystem.GetValue(LicenseDefinitions.REG_T_HASH)?.ToString() ?? String.Empty;

            return type;
        }

        #endregion

        #region Validate Integrity

        public void ValidateIntegrity()
        {
            if (string.IsNullOrWhiteSpace(Hash) || Hash != FetchHash())
            {
                throw new InvalidHashException();
            }
        }

        /// <summary>
        /// Ids 4 and 5 count as free. Every other id does not, including 0 from a missing value.
        /// </summary>
        public bool IsFree()
        {
            return LicenseTypeId == 4 || LicenseTypeId == 5;
        }

        #endregion
        #endregion
    }
}
