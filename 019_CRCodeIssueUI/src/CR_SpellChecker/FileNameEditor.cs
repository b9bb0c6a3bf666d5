/*
 * Lets a property grid pick a file through a modal open-file dialog that starts in the folder of
 * the current value. When the edited object is a SpellDictionary, the value is resolved through
 * SpellCheckerOptions with the dictionary's Type, and an empty result falls back to that type's
 * base path; otherwise the value is made absolute against the process's current directory.
 */
namespace CR_SpellChecker
{
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.IO;
    using System.Windows.Forms;

    public class FileNameEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            var file = value as string;

            SpellDictionary instance = context.Instance as SpellDictionary;

            string path;
            if (instance != null)
            {
                path = SpellCheckerOptions.GetRealPath(file, instance.Type);
            }
            else
            {
                path = string.IsNullOrEmpty(file) ? file : Path.GetFullPath(file);
            }

            if (string.IsNullOrEmpty(path))
            {
                if (instance != null)
                {
                    path = SpellCheckerOptions.GetBasePath(instance.Type);
                }
            }
            else
            {
                path = Path.GetDirectoryName(path);
            }


            using (var openFileDialog = new OpenFileDialog())
            {
                if (string.IsNullOrEmpty(file))
                {
                    file = @"\";
                }

                openFileDialog.InitialDirectory = path;
                openFileDialog.Filter = "All files|*.*";
            
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    return openFileDialog.FileName;
                }
            }

            // Cancelling lands here, and the base editor hands back the original value, so the
            // property stays unchanged.
            return base.EditValue(context, provider, value);
        }
    }
}
