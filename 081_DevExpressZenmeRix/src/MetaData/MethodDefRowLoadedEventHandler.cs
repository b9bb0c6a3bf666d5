                        
/*
 * Event handler signature taking a sender and MethodDefRowLoadedEventArgs.
 */
namespace DevExpress.ZenmeRix.MetaData {
    #region MethodDefRowLoadedEventHandler
    public delegate void MethodDefRowLoadedEventHandler(object sender, MethodDefRowLoadedEventArgs e);
    #endregion
	
}
