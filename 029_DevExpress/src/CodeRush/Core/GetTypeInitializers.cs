#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetTypeInitializersEventHandler(GetTypeInitializersEventArgs ea);
}
#pragma warning restore 1591
