/*
 * Sender-style handler for events carrying TestEventArgs.
 */
namespace DevExpress.CodeRush.Core {
	public delegate void TestEventHandler(object sender, TestEventArgs ea);

}
