                        
/*
 * Event handler signature taking a sender and ScopeUnloadedEventArgs.
 */
namespace DevExpress.ZenmeRix.MetaData {
	#region ScopeUnloadedEventHandler
	public delegate void ScopeUnloadedEventHandler(object sender, ScopeUnloadedEventArgs e);
	#endregion
	
}
