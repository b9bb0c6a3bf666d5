                        
/*
 * Event handler signature taking a sender and PropertyDefRowLoadedEventArgs.
 */
namespace DevExpress.ZenmeRix.MetaData {
    #region PropertyDefRowLoadedEventHandler
	public delegate void PropertyDefRowLoadedEventHandler(object sender, PropertyDefRowLoadedEventArgs e);
    #endregion
	
}
