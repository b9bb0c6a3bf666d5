                        
/*
 * Event handler signature taking a sender and ScopeClosedEventArgs.
 */
namespace DevExpress.ZenmeRix.MetaData {
	#region ScopeClosedEventHandler
	public delegate void ScopeClosedEventHandler(object sender, ScopeClosedEventArgs e);
	#endregion
}
