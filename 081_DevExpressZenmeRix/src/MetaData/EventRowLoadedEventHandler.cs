/*
 * Handler signature that receives the sender and an EventDefRowLoadedEventArgs.
 */
using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData {
	public delegate void EventDefRowLoadedEventHandler(object sender, EventDefRowLoadedEventArgs e);
}
