using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The handler gets the query status arguments and returns nothing.
	/// </summary>
	public delegate void QueryStatusEventHandler(QueryStatusEventArgs ea);

} // End of namespace DevExpress.CodeRush.Core
