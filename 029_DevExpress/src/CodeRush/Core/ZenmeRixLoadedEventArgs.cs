/*
 * Carries no data beyond EventArgs, so its type alone is the signal.
 */
using System;
namespace DevExpress.CodeRush.Core
{
    public class ZenmeRixLoadedEventArgs : EventArgs
    {
        public ZenmeRixLoadedEventArgs()
        {
        }
    }
}
