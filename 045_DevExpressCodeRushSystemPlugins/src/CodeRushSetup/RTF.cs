/*
 * Reads a text resource embedded in this assembly, whose manifest name is the given name prefixed
 * with this namespace, and returns its whole content as a string. Both classes do exactly the same
 * thing; a missing resource yields a null stream, which the StreamReader constructor rejects with
 * an exception.
 */
using System.IO;
using System.Reflection;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
    public static class RTF {
        public static string Load(string resourceName) {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DevExpress.CodeRush.SystemPlugins.CodeRushSetup." + resourceName))
            using (StreamReader reader = new StreamReader(stream)) {
                return reader.ReadToEnd();
            }
        }

    }

    public static class EmbeddedResource {
        public static string Get(string resourceName) {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DevExpress.CodeRush.SystemPlugins.CodeRushSetup." + resourceName))
            using (StreamReader reader = new StreamReader(stream)) {
                return reader.ReadToEnd();
            }
        }
    }
}
