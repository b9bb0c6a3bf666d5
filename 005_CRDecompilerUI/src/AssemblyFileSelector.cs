/*
 * Prompts for the file of an assembly that can't be resolved by showing a FileSelector dialog, and
 * remembers each name the user skipped so it isn't asked about again. BeginSession empties that
 * memory and AllowSelect forgets one name.
 */
namespace CR_DecompilerUI
{
    using DevExpress.ZenmeRix.Decompiler;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public class AssemblyFileSelector : IAssemblyFileSelector
    {
        private HashSet<string> _SkippedAssemblies = new HashSet<string>();

        public void AllowSelect(string assemblyFullName)
        {
            this._SkippedAssemblies.Remove(assemblyFullName);
        }

        public void BeginSession()
        {
            this._SkippedAssemblies.Clear();
        }

        public string SelectAssembly(string fullName, string folder)
        {
            // A skipped name returns an empty path at once, with no dialog shown.
            if (this._SkippedAssemblies.Contains(fullName))
            {
                return string.Empty;
            }
            FileSelector selector1 = new FileSelector(fullName, folder);
            if (selector1.ShowDialog() != DialogResult.OK)
            {
                this._SkippedAssemblies.Add(fullName);
                return string.Empty;
            }
            return selector1.AssemblyPath;
        }
    }
}
