/*
 * Event handler signature taking a sender and ScopeLoadedEventArgs.
 */
namespace DevExpress.ZenmeRix.MetaData {

    #region ScopeLoadedEventHandler
	public delegate void ScopeLoadedEventHandler(object sender, ScopeLoadedEventArgs e);
    #endregion

}
