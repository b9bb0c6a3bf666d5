/*
 * Looks up localized strings by numeric ID in one shared resource set, which the static
 * constructor creates once. Both lookup methods use the ID's decimal text as the resource key, so
 * 42 looks up "42", and neither method reads its text argument.
 */
using System.Text;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;

namespace MultiLang
{
    public class ml
    {
#region Fields

        private static ResourceManager _ResourceManager = null;
#endregion

#region Constructor

        static ml()
        {
            // The base name is the assembly's simple name plus ".MultiLang"; an assembly named Foo
            // gives "Foo.MultiLang".
            string ResourceFileName = Assembly.GetExecutingAssembly().GetName().Name + ".MultiLang";

            _ResourceManager = new ResourceManager(ResourceFileName, Assembly.GetExecutingAssembly());
        }

        #endregion

#region Methods

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static string ml_string(int StringID, string Text)
        {
            return _ResourceManager.GetString(StringID.ToString());
        }

        public static string GetString(int stringID, string text)
        {
            return _ResourceManager.GetString(stringID.ToString());
        }
#endregion
    }
}
