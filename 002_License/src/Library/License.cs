/*
 * Models a license as a tree: the license values, a LicenseType, a Software and a list of
 * LicenseFeature entries. System.Text.Json attributes map this tree to JSON, and the same tree is
 * stored in the Windows registry. Write puts the scalar values on the given key and each child
 * into its own subkey, then adds a salted SHA-256 hash of the whole tree. Read rebuilds the tree
 * from such a key, including every stored hash. ValidateIntegrity recomputes the hashes from the
 * in-memory values, so it only passes once Hash has been set by Read or Write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using License.Library.Exceptions;
using Microsoft.Win32;

namespace License.Library
{
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class License
    {
        #region Properties

        [JsonPropertyName("license")]
        public string Key { get; set; } = string.Empty;

        [JsonPropertyName("active")]
        public bool Active { get; set; }

        [JsonPropertyName("customer_name")]
        public string CustomerName { get; set; } = string.Empty;

        [JsonPropertyName("customer_email")]
        public string CustomerEmail { get; set; } = string.Empty;

        /// <summary>
        /// RunsUntil and UpdatesUntil reach the registry only as the integer from
        /// LicenseDefinitions.EncryptTime. That integer is built from the short date, so the time
        /// of day is not kept.
        /// </summary>
        [JsonPropertyName("runs_until")]
        public DateTime RunsUntil { get; set; }

        [JsonPropertyName("updates_until")]
        public DateTime UpdatesUntil { get; set; }

        [JsonPropertyName("license_type")]
        public LicenseType LicenseType { get; set; } = new LicenseType();

        [JsonPropertyName("software")] 
        public Software Software { get; set; } = new Software();

        [JsonPropertyName("features")]
        public List<LicenseFeature> Features { get; set; } = new List<LicenseFeature>();

        [JsonPropertyName("customer_id")]
        public int CustomerId { get; set; }

        [JsonPropertyName("major")]
        public int Major { get; set; }

        [JsonPropertyName("minor")]
        public int Minor { get; set; }

        [JsonPropertyName("patch")]
        public int Patch { get; set; }

        [JsonPropertyName("revision")]
        public int Revision { get; set; }

        /// <summary>
        /// Hash is left out of JSON. It holds the value last computed by Write or read from the
        /// "Color" value by Read, and ValidateIntegrity compares it against FetchHash.
        /// </summary>
        [JsonIgnore]
        public string Hash { get; set; } = string.Empty;

        /// <summary>
        /// Version maps Patch to Version.Build. The getter builds a new four-part Version on each
        /// call, which throws ArgumentOutOfRangeException if any part is negative; after a Read
        /// with no version values it is 0.0.0.0.
        /// </summary>
        [JsonIgnore]
        public Version Version
        {
            get { return new Version(Major, Minor, Patch, Revision); }
            set
            {
                Major = value.Major;
                Minor = value.Minor;
                Patch = value.Build;
                Revision = value.Revision;
            }
        }

        /// <summary>
        /// Erneuert has no JsonPropertyName, so its JSON name comes from the serializer's naming
        /// policy. In the registry it is stored under REG_L_ERNEUERT, and FetchHash does not
        /// include it.
        /// </summary>
        public int Erneuert { get; set; }

        #endregion

        #region Private Functions

        /// <summary>
        /// Concatenates the scalar fields and then the child hashes, and hashes the result with
        /// HASH_SALT. Active appends as "True" or "False", and the DateTime values are formatted
        /// with the current culture, so the same license can hash differently under another
        /// culture. Child hashes are recomputed here rather than taken from their stored Hash.
        /// Features are appended in list order, so reordering Features changes the result.
        /// </summary>
        private string FetchHash()
        {
            StringBuilder hash = new StringBuilder();
            hash.Append(Key);
            hash.Append(Active);
            hash.Append(RunsUntil);
            hash.Append(UpdatesUntil);
            hash.Append(CustomerName);
            hash.Append(CustomerEmail);
            hash.Append(CustomerId);
            hash.Append(Major);
            hash.Append(Minor);
            hash.Append(Patch);
            hash.Append(Revision);
            hash.Append(LicenseType.FetchHash());
            hash.Append(Software.FetchHash());
            foreach (LicenseFeature feature in Features)
            {
                hash.Append(feature.FetchHash());
            }

            return LicenseDefinitions.Hash(hash.ToString(), LicenseDefinitions.HASH_SALT);
        }

        #endregion

        #region Data

        #region Write

        /// <summary>
        /// Stores this license under key: scalar values first, then the Type, Software and Features
        /// subkeys, and the hash last. Each subkey is reused if it exists and created otherwise;
        /// when the manager returns null for one, that child is skipped.
        /// </summary>
        public void Write(RegistryKey key)
        {
            RegistryManager regSystem = new RegistryManager(key);

            regSystem.WriteValue(Key, LicenseDefinitions.REG_L_LICENSE);
            regSystem.WriteValue(Active, LicenseDefinitions.REG_L_ACTIVE);
            // The dates go through EncryptTime, which relies on the current culture's short date
            // format. Read reverses this with DecryptTime.
            regSystem.WriteValue(LicenseDefinitions.EncryptTime(RunsUntil), LicenseDefinitions.REG_L_RUNS_UNTIL);
            regSystem.WriteValue(LicenseDefinitions.EncryptTime(UpdatesUntil), LicenseDefinitions.REG_L_UPDATES_UNTIL);
            regSystem.WriteValue(CustomerName, LicenseDefinitions.REG_L_CUSTOMER_NAME);
            regSystem.WriteValue(CustomerEmail, LicenseDefinitions.REG_L_CUSTOEMR_EMAIL);
            regSystem.WriteValue(CustomerId, LicenseDefinitions.REG_L_CUSTOMER_ID);
            regSystem.WriteValue(Major, LicenseDefinitions.REG_L_V_MAJOR);
            regSystem.WriteValue(Minor, LicenseDefinitions.REG_L_V_MINOR);
            regSystem.WriteValue(Patch, LicenseDefinitions.REG_L_V_PATCH);
            regSystem.WriteValue(Revision, LicenseDefinitions.REG_L_V_REVISION);
            regSystem.WriteValue(Erneuert, LicenseDefinitions.REG_L_ERNEUERT);

            RegistryKey regType = null;
            if (regSystem.RegistryKeyExists(LicenseDefinitions.REG_L_TYPE))
            {
                regType = regSystem.GetRegistryKey(LicenseDefinitions.REG_L_TYPE);
            }
            else
            {
                regType = regSystem.CreateRegistryKey(LicenseDefinitions.REG_L_TYPE);
            }

            if (regType != null)
            {
                LicenseType.Write(regType);
            }

            RegistryKey regSoftware = null;
            if (regSystem.RegistryKeyExists(LicenseDefinitions.REG_L_SOFTWARE))
            {
                regSoftware = regSystem.GetRegistryKey(LicenseDefinitions.REG_L_SOFTWARE);
            }
            else
            {
                regSoftware = regSystem.CreateRegistryKey(LicenseDefinitions.REG_L_SOFTWARE);
            }

            if (regSoftware != null)
            {
                this.Software.Write(regSoftware);
            }

            RegistryKey regFeats = null;
            if (regSystem.RegistryKeyExists(LicenseDefinitions.REG_L_FEATURES))
            {
                regFeats = regSystem.GetRegistryKey(LicenseDefinitions.REG_L_FEATURES);
            }
            else
            {
                regFeats = regSystem.CreateRegistryKey(LicenseDefinitions.REG_L_FEATURES);
            }

            if (regFeats != null)
            {
                // Every existing feature subkey is deleted before the current Features are
                // written, so entries removed from the list do not remain in the registry. Each
                // feature then gets a subkey named after its Id.
                RegistryManager featMgr = new RegistryManager(regFeats);
                foreach (string keyName in regFeats.GetSubKeyNames())
                {
                    featMgr.DeleteRegistryKey(keyName);
                }

                foreach (LicenseFeature feat in this.Features)
                {
                    RegistryKey regFeat = featMgr.CreateRegistryKey(feat.Id.ToString());
                    if (regFeat != null)
                    {
                        feat.Write(regFeat);
                    }
                }
            }

            // The hash is computed from the in-memory values after the children are written. It is
            // stored under "Color", the same name as REG_L_HASH that Read looks up, and assigning
            // Hash lets ValidateIntegrity pass on this instance right after Write.
            Hash = FetchHash();
            regSystem.WriteValue(Hash, "Color");
        }

        #endregion

        #region Read

        /// <summary>
        /// Rebuilds a License from a key laid out by Write. Missing scalar values fall back to an
        /// empty string, false or 0, and missing dates stay default(DateTime). The Type and
        /// Software subkeys are required and their absence throws a plain Exception, while a
        /// missing Features subkey yields an empty list.
        /// </summary>
        public static License Read(RegistryKey key)
        {
            RegistryManager regSystem = new RegistryManager(key);
            License license = new License();

            license.Key = regSystem.GetValue(LicenseDefinitions.REG_L_LICENSE)?.ToString() ?? String.Empty;
            license.Active = Convert.ToBoolean(regSystem.GetValue(LicenseDefinitions.REG_L_ACTIVE) ?? false);
            license.CustomerName = regSystem.GetValue(LicenseDefinitions.REG_L_CUSTOMER_NAME)?.ToString() ?? String.Empty;
            license.CustomerEmail = regSystem.GetValue(LicenseDefinitions.REG_L_CUSTOEMR_EMAIL)?.ToString() ?? String.Empty;
            license.CustomerId = Convert.ToInt32(regSystem.GetValue(LicenseDefinitions.REG_L_CUSTOMER_ID) ?? 0);
            license.Major = Convert.ToInt32(regSystem.GetValue(LicenseDefinitions.REG_L_V_MAJOR) ?? 0);
            license.Minor = Convert.ToInt32(regSystem.GetValue(LicenseDefinitions.REG_L_V_MINOR) ?? 0);
            license.Patch = Convert.ToInt32(regSystem.GetValue(LicenseDefinitions.REG_L_V_PATCH) ?? 0);
            license.Revision = Convert.ToInt32(regSystem.GetValue(LicenseDefinitions.REG_L_V_REVISION) ?? 0);
            license.Erneuert = Convert.ToInt32(regSystem.GetValue(LicenseDefinitions.REG_L_ERNEUERT) ?? 0);

            // Dates are only decoded when the value exists. A stored 0 also comes back as
            // default(DateTime) through DecryptTime.
            object runsUntil = regSystem.GetValue(LicenseDefinitions.REG_L_RUNS_UNTIL);
            if (runsUntil != null)
            {
                license.RunsUntil = LicenseDefinitions.DecryptTime(Convert.ToInt32(runsUntil ?? 0));
            }

            object updatesUntil = regSystem.GetValue(LicenseDefinitions.REG_L_UPDATES_UNTIL);
            if (updatesUntil != null)
            {
                license.UpdatesUntil = LicenseDefinitions.DecryptTime(Convert.ToInt32(updatesUntil ?? 0));
            }
            

            license.Hash = regSystem.GetValue(LicenseDefinitions.REG_L_HASH)?.ToString() ?? String.Empty;

            RegistryKey regType = regSystem.GetRegistryKey(LicenseDefinitions.REG_L_TYPE);
            if (regType != null)
            {
                license.LicenseType = LicenseType.Read(regType);
            }
            else
            {
                throw new Exception("Der Registry Key des Lizenztyp wurde nicht gefunden!");
            }

            RegistryKey regSoftware = regSystem.GetRegistryKey(LicenseDefinitions.REG_L_SOFTWARE);
            if (regSoftware != null)
            {
                license.Software = Software.Read(regSoftware);
            }
            else
            {
                throw new Exception("Der Registry Key der Software wurde nicht gefunden!");
            }

            // Features are added in the order GetSubKeyNames returns them. Because FetchHash
            // depends on list order, the top-level hash check relies on this order matching the
            // list order at Write time.
            license.Features = new List<LicenseFeature>();
            RegistryKey regFeats = regSystem.GetRegistryKey(LicenseDefinitions.REG_L_FEATURES);
            if (regFeats != null)
            {
                RegistryManager regFeaturesMgr = new RegistryManager(regFeats);
                foreach (string keyName in regFeats.GetSubKeyNames())
                {
                    RegistryKey regFeat = regFeaturesMgr.GetRegistryKey(keyName);
                    if (regFeat != null)
                    {
                        license.Features.Add(LicenseFeature.Read(regFeat));
                    }
                }
            }

            return license;
        }

        #endregion

        #region Validate Integrity

        #region Header

        /// <summary>
        /// Compares the stored hashes of the license and its children with freshly computed ones
        /// and throws InvalidHashException at the first mismatch or empty stored hash. A
        /// LicenseTypeId of 1 returns at once without any check. After the top-level hash it checks
        /// the type, then the software, then each feature in list order.
        /// </summary>
        public void ValidateIntegrity(string hardwareId)
        {
            if (LicenseType != null && LicenseType.LicenseTypeId == 1)
            {
                return;
            }

            // The top-level hash already includes the recomputed child hashes, so changed child
            // values fail here. The child checks that follow compare each child's own stored hash.
            if (string.IsNullOrWhiteSpace(Hash) || Hash != FetchHash())
            {
                throw new InvalidHashException();
            }

            #region License Type

            if (LicenseType != null)
            {
                LicenseType.ValidateIntegrity();
            }

            #endregion

            #region Software Status

            if (Software != null)
            {
                Software.ValdiateIntegrity();
            }

            #endregion

            #region Features

            foreach (LicenseFeature feature in Features)
            {
                feature.ValidateIntegrity();
            }

            #endregion
        }

        #endregion

        #endregion

        #endregion
    }
}
