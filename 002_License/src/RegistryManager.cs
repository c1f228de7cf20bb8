/*
 * Navigates registry paths given as sequences of subkey names below a fixed base key. Each value
 * or key operation treats all names but the last as the path to a parent key. It probes that
 * parent with read access through RegistryKeyExists, opens it writable through GetRegistryKey,
 * then acts on the last name. A missing parent yields false or null, while CreateRegistryKey
 * instead builds any missing subkeys along the path.
 */
using System.Linq;
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace License
{
    [SupportedOSPlatform("windows")]

    public class RegistryManager
    {
        public RegistryKey Base { get; set; }

        public RegistryManager(RegistryKey baseKey)
        {
            Base = baseKey;
        }

        /// <summary>
        /// At least one name is required: with an empty array the parent path is empty, Base is
        /// used, and Last throws; a single name acts directly on Base.
        /// </summary>
        public bool DeleteValue(params string[] keys)
        {
            var keysWithoutLast = keys.Take(keys.Length - 1).ToArray();

            if (!RegistryKeyExists(keysWithoutLast))
                return false;

            var rootKey = GetRegistryKey(keysWithoutLast);

            if (rootKey == null) return false;

            // RegistryKey.DeleteValue throws when the named value does not exist.
            rootKey.DeleteValue(keys.Last());

            return true;
        }

        public bool DeleteRegistryKey(params string[] keys)
        {
            var keysWithoutLast = keys.Take(keys.Length - 1).ToArray();

            if (!RegistryKeyExists(keysWithoutLast))
                return false;

            var rootKey = GetRegistryKey(keysWithoutLast);

            if (rootKey == null) return false;

            // Removes the subkey with all its descendants; a missing subkey makes DeleteSubKeyTree
            // throw.
            rootKey.DeleteSubKeyTree(keys.Last());
            return true;
        }

        public bool WriteValue(object data, params string[] keys)
        {
            var keysWithoutLast = keys.Take(keys.Length - 1).ToArray();

            if (!RegistryKeyExists(keysWithoutLast))
                return false;

            var rootKey = GetRegistryKey(keysWithoutLast);

            if (rootKey == null) return false;

            // The registry type follows data's runtime type, e.g. an int is stored as a DWORD and
            // a string as a string value.
            rootKey.SetValue(keys.Last(), data);

            return true;
        }

        public object? GetValue(params string[] keys)
        {
            var keysWithoutLast = keys.Take(keys.Length - 1).ToArray();

            if (!RegistryKeyExists(keysWithoutLast))
                return null;

            var rootKey = GetRegistryKey(keysWithoutLast);

            if (rootKey == null) return null;

            // Returns null when the value is absent under an existing parent.
            return rootKey.GetValue(keys.Last());
        }

        /// <summary>
        /// Returns the existing key when the whole path exists; otherwise it walks the path opening
        /// or creating each level writable, e.g. for [A, B] with only A present it opens A and
        /// creates B.
        /// </summary>
        public RegistryKey? CreateRegistryKey(params string[] keys)
        {
            if (RegistryKeyExists(keys))
                return GetRegistryKey(keys);

            var parent = Base;

            foreach (var key in keys)
            {
                var newKey = parent.OpenSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree);
                
                if (newKey == null)
                    newKey = parent.CreateSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree);

                // A null from CreateSubKey stops the walk and the method returns null.
                if (newKey == null) return null;

                parent = newKey;
            }

            return parent;
        }

        public RegistryKey? GetRegistryKey(params string[] keys)
        {
            var rootKey = Base;

            foreach (var key in keys)
            {
                // Opened writable, unlike the read-only probe in RegistryKeyExists, so callers can
                // modify the result; an empty path returns Base.
                var newKey = rootKey.OpenSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree);

                if (newKey == null) return null;

                rootKey = newKey;
            }

            return rootKey;
        }

        public bool RegistryKeyExists(params string[] keys)
        {
            var rootKey = Base;

            foreach (var key in keys)
            {
                // Read access only; an empty path counts as existing.
                var newKey = rootKey.OpenSubKey(key, RegistryKeyPermissionCheck.ReadSubTree);

                if (newKey == null) return false;

                rootKey = newKey;
            }

            return true;

        }
    }
}
