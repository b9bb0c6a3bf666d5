/*
 * Derives a repeatable GUID from a string by hashing its UTF-8 bytes with SHA-1, so the same text
 * always maps to the same GUID.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Microsoft.VisualStudio.Shell;

namespace DevExpress.Notifications.Client.VisualStudio {
    public static class NotificationIdentifierUtil {
        public static Guid GetGuidIdentifier(string str) {
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            byte[] hash;
            using (SHA1CryptoServiceProvider csp = new SHA1CryptoServiceProvider()) {
                hash = csp.ComputeHash(bytes);
            }
            // SHA-1 yields 20 bytes and Guid needs exactly 16, so only the first 16 are kept.
            Array.Resize<byte>(ref hash, 16);
            return new Guid(hash);
        }
        public static string GetGuidIdentifierString(string str) {
            return GetGuidIdentifier(str).ToString();
        }
    }
}
