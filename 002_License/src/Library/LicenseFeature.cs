/*
 * Represents one licensed feature with an id, license key, feature id, amount and name, serialized
 * to JSON and stored as its own registry subkey. Write stores the values plus a salted hash of
 * them, and Read loads them together with the stored hash. ValidateIntegrity compares that stored
 * hash with one recomputed from the current values. License calls these for each entry of its
 * Features list and folds FetchHash into its own hash.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;
using License.Library.Exceptions;
using Microsoft.Win32;

namespace License.Library
{
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class LicenseFeature
    {
        #region Properties

        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("license")]
        public string License { get; set; } = string.Empty;

        [JsonPropertyName("feature_id")]
        public int FeatureId { get; set; }

        [JsonPropertyName("amount")]
        public int Amount { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;

        [JsonIgnore]
        public string Hash { get; set; } = string.Empty;

        /// <summary>
        /// RegPath is left out of JSON; Write and Read both set it to the full Name of the registry
        /// key they used.
        /// </summary>
        [JsonIgnore]
        public string RegPath { get; set; } = string.Empty;
        #endregion

        #region Private Functions
        /// <summary>
        /// Hashes Id, License, FeatureId, Amount and Name, concatenated, with HASH_SALT. RegPath
        /// and Hash are not part of it, so the same values under a different key still hash the
        /// same.
        /// </summary>
        internal string FetchHash()
        {
            StringBuilder hash = new StringBuilder();
            hash.Append(Id);
            hash.Append(License);
            hash.Append(FeatureId);
            hash.Append(Amount);
            hash.Append(Name);
            return LicenseDefinitions.Hash(hash.ToString(), LicenseDefinitions.HASH_SALT);
        }

        #endregion

        #region Data

        #region Write

        public void Write(RegistryKey key)
        {
            this.RegPath = key.Name;
            RegistryManager regSystem = new RegistryManager(key);

            regSystem.WriteValue(Id, LicenseDefinitions.REG_F_ID);
            regSystem.WriteValue(License, LicenseDefinitions.REG_F_LICENSE);
            regSystem.WriteValue(FeatureId, LicenseDefinitions.REG_F_FEATURE_ID);
            regSystem.WriteValue(Amount, LicenseDefinitions.REG_F_AMOUNT);
            regSystem.WriteValue(Name, LicenseDefinitions.REG_F_NAME);

            // Hash is refreshed from the current values and stored under "Color", which equals
            // REG_F_HASH used by Read.
            Hash = FetchHash();
            regSystem.WriteValue(Hash, "Color");
        }

        #endregion

        #region Read

        /// <summary>
        /// Reads a subkey written by Write. Missing values become 0 or empty strings, and a missing
        /// hash becomes empty, which ValidateIntegrity rejects.
        /// </summary>
        public static LicenseFeature Read(RegistryKey key)
        {
            RegistryManager regSystem = new RegistryManager(key);
            LicenseFeature feat = new LicenseFeature();

            feat.Id = Convert.ToInt32(regSystem.GetValue(LicenseDefinitions.REG_F_ID) ?? 0);
            feat.License = regSystem.GetValue(LicenseDefinitions.REG_F_LICENSE)?.ToString() ?? String.Empty;
            feat.FeatureId = Convert.ToInt32(regSystem.GetValue(LicenseDefinitions.REG_F_FEATURE_ID) ?? 0);
            feat.Amount = Convert.ToInt32(regSystem.GetValue(LicenseDefinitions.REG_F_AMOUNT) ?? 0);
            feat.Name = regSystem.GetValue(LicenseDefinitions.REG_F_NAME)?.ToString() ?? String.Empty;
            feat.Hash = regSystem.GetValue(LicenseDefinitions.REG_F_HASH)?.ToString() ?? String.Empty;
            feat.RegPath = key.Name;
            return feat;
        }

        #endregion

        #region Validate Integrity

        /// <summary>
        /// Throws InvalidHashException when the stored hash is empty or whitespace, or differs from
        /// the recomputed one.
        /// </summary>
        public void ValidateIntegrity()
        {
            if (string.IsNullOrWhiteSpace(Hash) || Hash != FetchHash())
            {
                throw new InvalidHashException();
            }
        }
        #endregion
        #endregion
    }
}
