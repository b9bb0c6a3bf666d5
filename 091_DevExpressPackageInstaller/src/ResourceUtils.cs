/*
 * Reads resources embedded in the executing assembly as raw bytes, as ASCII text or as UTF-8 text,
 * and writes a byte buffer to a file, creating the folder first when needed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace DevExpress.Package.Installer
{
    public static class ResourceUtils
    {
        public static string GetResourceFileAsString(string resource)
        {
            byte[] buffer = GetResourceFileAsByte(resource);
            // Bytes above 127 decode to '?' under ASCII.
            return new string(Encoding.ASCII.GetChars(buffer));
        }
        public static string GetResourceFileAsUTF8String(string resource)
        {
            byte[] buffer = GetResourceFileAsByte(resource);
            string content = new string(Encoding.UTF8.GetChars(buffer));
            string preamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
            // UTF-8 decoding keeps a leading byte-order mark as the character U+FEFF; the preamble
            // string is that character, so it is stripped when present.
            if (content.StartsWith(preamble, StringComparison.Ordinal)) content = content.Remove(0, preamble.Length);
            return content;
        }

        public static byte[] GetResourceFileAsByte(string resource)
        {
            // Get the Current Assembly
            Assembly assembly = Assembly.GetExecutingAssembly();
            byte[] buffer = new byte[0];
            using (Stream stream = assembly.GetManifestResourceStream(resource))
            {
                // An unknown resource name yields a null stream and is reported as
                // ArgumentException.
                if (stream == null) throw new ArgumentException("Wrong resource name: " + resource);
                buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
            }
            return buffer;
        }

        public static string SaveByteToFile(byte[] buffer, string fileName, string destinationFolderPath)
        {
            if (!Directory.Exists(destinationFolderPath))
                Directory.CreateDirectory(destinationFolderPath);
            string fileDestination = Path.Combine(destinationFolderPath, fileName);
            // WriteAllBytes overwrites any existing file, and the full path is returned.
            File.WriteAllBytes(fileDestination, buffer);
            return fileDestination;
        }
    }
}
