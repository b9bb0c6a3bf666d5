/*
 * Handlers set Control, and the code that raised the event reads it back after invoking them.
 */
using System;
namespace DevExpress.CodeRush.Core.Sharing
{
    public class AuthorizationControlEventArgs : EventArgs
    {
        public AuthorizationControl Control
        {
            get;
            set;
        }
    }
}
