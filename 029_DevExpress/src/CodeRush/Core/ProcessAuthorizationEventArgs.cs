/*
 * Event data that carries an AuthorizationInfo, assigned once through the constructor.
 */
using System;
using DevExpress.CodeRush.Core.Sharing;

namespace DevExpress.CodeRush.Core
{
    public class ProcessAuthorizationEventArgs : EventArgs
    {
        public ProcessAuthorizationEventArgs(AuthorizationInfo info) { Info = info; }
        public AuthorizationInfo Info { get; private set; }
    }
}
