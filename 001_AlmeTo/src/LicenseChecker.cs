using System;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace AlmeTo
{
    /// <summary>
    /// The helpers that licensecheck needs: the key's check string, the install date held in
    /// the key, and the kind of OS.
    /// </summary>
    class LicenseChecker
    {
        /// <summary>
        /// The characters of the key's date part, each standing for its index: the first is the
        /// year after 2000, the second the month, the third the day.
        /// </summary>
        private const string DateCharacters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// Encrypts data with TripleDES. The key and the initialisation vector both come from the
        /// SHA-256 hash of the key string: its first 24 bytes and its last 8.
        /// </summary>
        public byte[] EncryptByTripleDES(byte[] data, string key)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            using (TripleDES des = TripleDES.Create())
            {
                des.Key = hash.Take(24).ToArray();
                des.IV = hash.Skip(24).ToArray();
                using (ICryptoTransform encryptor = des.CreateEncryptor())
                {
                    return encryptor.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }

        /// <summary>
        /// The install date ("yyyyMMdd") that the three date characters of a key stand for. A
        /// character outside the table or a day that does not exist throws.
        /// </summary>
        public string licenceStringtoInstallDate(string threeCharacters)
        {
            int year = 2000 + DateCharacters.IndexOf(threeCharacters[0]);
            int month = DateCharacters.IndexOf(threeCharacters[1]);
            int day = DateCharacters.IndexOf(threeCharacters[2]);
            return new DateTime(year, month, day).ToString("yyyyMMdd");
        }

        /// <summary>
        /// "client" for a workstation, "server" for a server or domain controller (WMI
        /// Win32_OperatingSystem ProductType 1, 2 or 3), "" when the kind can't be read.
        /// </summary>
        public string getOsVersion()
        {
            try
            {
                ManagementClass mc = new ManagementClass("Win32_OperatingSystem");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    return Convert.ToInt32(mo["ProductType"]) == 1 ? "client" : "server";
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
    }
}
