/*
 * Event data for MethodsDiscovered, carrying the old-versus-new method update result.
 */
using System;

namespace CR_ContinuousTesting.Core.Events
{
    public class MethodsDiscoveredEventArgs : EventArgs
    {
        public MethodsDiscoveredEventArgs(MethodInfoUpdateResult result)
        {
            Result = result;
        }

        public MethodInfoUpdateResult Result { get; private set; }
    }
}
