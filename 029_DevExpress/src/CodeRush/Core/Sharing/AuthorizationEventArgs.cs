/*
 * Carries the AuthorizationInfo given to the constructor; the private setter keeps handlers from
 * replacing it.
 */
using System;
namespace DevExpress.CodeRush.Core.Sharing
{
    public sealed class AuthorizationEventArgs : EventArgs
    {
        public AuthorizationEventArgs(AuthorizationInfo info)
        {
            Info = info;
        }

        public AuthorizationInfo Info
        {
            get;
            private set;
        }
    }
}
