using System;

namespace DevExpress.CodeRush.Interop.OLE
{
	/// <summary>
	/// Interface ids of the OLE interfaces that Services asks the host's service provider for.
	/// </summary>
	public sealed class Guids
	{
		private Guids()
		{
		}

		public static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
		public static readonly Guid IID_IOleCommandTarget = new Guid("B722BCCB-4E68-101B-A2BC-00AA00404770");
	}
}
