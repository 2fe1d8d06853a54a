// Stand-in for the PreviewLabs PlayerPrefs package: a file-backed key store.
// File (env QCM_PLAYERPREFS, default playerprefs.txt): one line per key, "key TAB type TAB mode TAB value",
// key escaped, type S/B/L, mode P (escaped plain value) or E (base64 of IV + AES-CBC, the stand-in's own key).
// Values are written encrypted while encryption is on at Flush. Loaded lazily; a new path or Reload() starts over.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PreviewLabs
{
    public static class PlayerPrefs
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("PreviewLabs.PlayerPrefs stand-in"));
        private static Dictionary<string, object> values;
        private static string loadedPath;
        private static bool encryption;

        private static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("QCM_PLAYERPREFS");
                return string.IsNullOrEmpty(p) ? "playerprefs.txt" : p;
            }
        }

        // Forgets the values in memory and the encryption setting; the file is read again on next use.
        public static void Reload()
        {
            values = null;
            loadedPath = null;
            encryption = false;
        }

        public static void EnableEncryption(bool enabled) { Store(); encryption = enabled; }

        public static void SetString(string key, string value) { Store()[key] = value ?? ""; }
        public static void SetBool(string key, bool value) { Store()[key] = value; }
        public static void SetLong(string key, long value) { Store()[key] = value; }

        public static string GetString(string key) { return Store().TryGetValue(key, out object v) && v is string s ? s : ""; }
        public static bool GetBool(string key) { return Store().TryGetValue(key, out object v) && v is bool b && b; }
        public static long GetLong(string key) { return Store().TryGetValue(key, out object v) && v is long l ? l : 0L; }

        public static void DeleteKey(string key) { Store().Remove(key); }

        public static void Flush()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Store())
            {
                string type = kv.Value is bool ? "B" : kv.Value is long ? "L" : "S";
                string plain = kv.Value is bool b ? (b ? "1" : "0") : Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture);
                string stored = encryption ? "E\t" + Encrypt(plain) : "P\t" + Uri.EscapeDataString(plain);
                sb.Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(type).Append('\t').Append(stored).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(loadedPath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(loadedPath, sb.ToString());
        }

        private static Dictionary<string, object> Store()
        {
            string path = FilePath;
            if (values != null && path == loadedPath) return values;
            if (loadedPath != null) encryption = false;
            values = new Dictionary<string, object>();
            loadedPath = path;
            if (!File.Exists(path)) return values;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] f = line.Split('\t');
                if (f.Length != 4) continue;
                string plain = f[2] == "E" ? Decrypt(f[3]) : Uri.UnescapeDataString(f[3]);
                if (plain == null) continue;
                object v = f[1] == "B" ? plain == "1" : f[1] == "L" ? (long.TryParse(plain, out long l) ? l : 0L) : (object)plain;
                values[Uri.UnescapeDataString(f[0])] = v;
            }
            return values;
        }

        private static string Encrypt(string plain)
        {
            using Aes aes = Aes.Create();
            aes.Key = Key;
            aes.GenerateIV();
            byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
            byte[] all = new byte[aes.IV.Length + data.Length];
            aes.IV.CopyTo(all, 0);
            data.CopyTo(all, aes.IV.Length);
            return Convert.ToBase64String(all);
        }

        private static string Decrypt(string stored)
        {
            try
            {
                byte[] all = Convert.FromBase64String(stored);
                using Aes aes = Aes.Create();
                aes.Key = Key;
                byte[] iv = all[..16];
                return Encoding.UTF8.GetString(aes.DecryptCbc(all[16..], iv));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
