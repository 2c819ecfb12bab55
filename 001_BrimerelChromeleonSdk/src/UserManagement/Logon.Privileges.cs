/*
 * Exposes the logged-on user's org units as SDK adapters and passes privilege queries and checks
 * to LogonData. The Check methods run inside UserManagementHelper.PerformUserManagementAction,
 * while the Has methods return the answer directly. Private helpers derive key bytes from a seed
 * and AES-encrypt or decrypt a payload with them, with the IV stored before the cipher text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Dionex.Chromeleon.Common.UserManagement.Logon;

namespace Brimerel.Chromeleon.Sdk.UserManagement
{
    /// <summary>
    /// Privilege checks and org units of the logged-on user, and the encryption of logon tokens.
    /// </summary>
    internal partial class Logon
    {
        #region Members

        /// <summary>
        /// Built on the first read of AvailableOrgUnits and reused after that, so later changes to
        /// LogonData.AllOrgUnits are not seen.
        /// </summary>
        private List<Interfaces.UserManagement.IOrgUnit> m_OrgUnitAdapter;

        #endregion

        #region Public Methods

        public IEnumerable<Interfaces.UserManagement.IOrgUnit> AvailableOrgUnits
        {
            get
            {
                if (m_OrgUnitAdapter == null)
                {
                    m_OrgUnitAdapter = LogonData.AllOrgUnits.Select(orgUnit => (Interfaces.UserManagement.IOrgUnit)new OrgUnit(orgUnit)).ToList();
                }
                return m_OrgUnitAdapter;
            }
        }

        public bool HasPrivilege(string privilegeId)
        {
            return LogonData.HasPrivilege(privilegeId);
        }

        public bool HasPrivilegeForOrgUnit(string privilegeId, Guid forOrgUnit)
        {
            return LogonData.HasPrivilegeForOrgUnit(privilegeId, forOrgUnit);
        }

        public void CheckPrivilege(string privilegeId)
        {
            UserManagementHelper.PerformUserManagementAction(() => LogonData.CheckPrivilege(privilegeId));
        }

        public void CheckPrivilegeForOrgUnit(string privilegeId, Guid forOrgUnit)
        {
            UserManagementHelper.PerformUserManagementAction(() => LogonData.CheckPrivilegeForOrgUnit(privilegeId, forOrgUnit));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Derives <paramref name="length"/> bytes from the seed (PBKDF2), the same bytes for the same seed.
        /// </summary>
        private static byte[] GenerateSalt(string seed, int length)
        {
            // The PBKDF2 salt is the SHA-256 hash of the seed's UTF-8 bytes, with 1000 iterations,
            // so equal seeds give equal bytes.
            using (var sha = SHA256.Create())
            using (var derive = new Rfc2898DeriveBytes(seed, sha.ComputeHash(Encoding.UTF8.GetBytes(seed)), 1000))
            {
                return derive.GetBytes(length);
            }
        }

        /// <summary>
        /// AES encryption with the salt as key; the random IV goes in front of the cipher text.
        /// </summary>
        private static byte[] GetEncryptedPayload(byte[] payload, byte[] salt)
        {
            using (var aes = Aes.Create())
            {
                // The key length must be a valid AES size (16, 24 or 32 bytes) or the setter
                // throws.
                aes.Key = salt;
                aes.GenerateIV();
                using (var stream = new MemoryStream())
                {
                    // The IV is written before the CryptoStream so it stays plain; disposing the
                    // CryptoStream flushes the final padded block before ToArray.
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        crypto.Write(payload, 0, payload.Length);
                    }
                    return stream.ToArray();
                }
            }
        }

        private static byte[] GetDecryptedPayload(byte[] encrypted, byte[] salt)
        {
            using (var aes = Aes.Create())
            {
                // BlockSize is in bits, so 128 gives a 16-byte IV read from the front of the
                // input.
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(encrypted, iv, iv.Length);
                aes.Key = salt;
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    // Decrypts everything after the IV in one call, undoing the layout
                    // GetEncryptedPayload writes.
                    return decryptor.TransformFinalBlock(encrypted, iv.Length, encrypted.Length - iv.Length);
                }
            }
        }

        #endregion
    }
}
