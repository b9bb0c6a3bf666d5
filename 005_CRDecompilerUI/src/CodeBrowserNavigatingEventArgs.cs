/*
 * Carries the full name of the item that a code browser navigation targets, read through the
 * FullName property.
 */
using System;

namespace CR_DecompilerUI
{
    #region EventArgs
    public class CodeBrowserNavigatingEventArgs : EventArgs
    {
        string _FullName;
        public CodeBrowserNavigatingEventArgs(string fullName)
        {
            _FullName = fullName;
        }

        public string FullName
        {
            get { return _FullName; }
        }
    }
    #endregion //EventArgs
}
