/*
 * Passes warnings raised during a test run to the listener's error output. MarshalByRefObject lets
 * a caller in another application domain reach it by reference, and without a listener warnings
 * are dropped.
 */
using System;
using Microsoft.VisualStudio.TestTools.Common;
using DevExpress.CodeRush.Core.Testing;

namespace CR_VSTesting
{
    class WarningHandler : MarshalByRefObject, IWarningHandler
    {
        IUnitTestExecuteListener _Listener;
        public WarningHandler(IUnitTestExecuteListener listener)
        {
            _Listener = listener;
        }
        
        #region IWarningHandler Members

        public void Write(object sender, WarningEventArgs ea)
        {
            if (_Listener != null)
                _Listener.ErrorOutput(ea.Warning);
        }

        #endregion
    }
}
