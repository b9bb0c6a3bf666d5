/*
 * Event handler signature taking a sender and ScopeOpenedEventArgs.
 */
namespace DevExpress.ZenmeRix.MetaData {
	#region ScopeOpenedEventHandler
	public delegate void ScopeOpenedEventHandler(object sender, ScopeOpenedEventArgs e);
    #endregion

}
