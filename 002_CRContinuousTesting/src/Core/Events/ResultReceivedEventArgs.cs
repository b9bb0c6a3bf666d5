/*
 * Event data for ResultReceived, carrying the coverage result that was accepted.
 */
using System;

namespace CR_ContinuousTesting.Core.Events
{
    public class ResultReceivedEventArgs : EventArgs
    {
        public IResult Result { get; private set; }

        public ResultReceivedEventArgs(IResult result)
        {
            Result = result;
        }
    }
}
