/*
 * Declares delegate types for provider availability, the start of availability checking and
 * accepted menu items, each taking a sender plus one argument.
 */
using DevExpress.CodeRush.Core;

namespace JalmeVo {
    public delegate void ProviderAvailabilityEventHandler(object sender, ProviderEventArgs ea);
    public delegate void StartAvailabilityCheckingEventHandler(object sender, StartAvailabilityCheckingEventArgs ea);
    public delegate void MenuItemAcceptedEventHandler(object sender, ISmartTagItem item);
}
