                        
/*
 * Event handler signature taking a sender and TypeDefRowLoadedEventArgs.
 */
namespace DevExpress.ZenmeRix.MetaData {
	#region TypeDefRowLoadedEventHandler
	public delegate void TypeDefRowLoadedEventHandler(object sender, TypeDefRowLoadedEventArgs e);
    #endregion
	
}
