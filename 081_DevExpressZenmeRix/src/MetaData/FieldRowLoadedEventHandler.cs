/*
 * Handler signature that receives the sender and a FieldDefRowLoadedEventArgs.
 */
namespace DevExpress.ZenmeRix.MetaData {
	public delegate void FieldDefRowLoadedEventHandler(object sender, FieldDefRowLoadedEventArgs e);
}
