/*
 * Base control for authorization UI. Derived controls call OnAuthenticated, which raises
 * Authenticated only for a non-null, valid info that has a subscriber; Activate does nothing here.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraEditors;
namespace DevExpress.CodeRush.Core.Sharing
{
    public class AuthorizationControl : XtraUserControl
    {
        public event EventHandler<AuthorizationEventArgs> Authenticated;

        protected void OnAuthenticated(AuthorizationInfo info)
        {
            if (info != null && info.IsValid && Authenticated != null)
                Authenticated(this, new AuthorizationEventArgs(info));
        }

        public virtual void Activate() {}
    }
}
