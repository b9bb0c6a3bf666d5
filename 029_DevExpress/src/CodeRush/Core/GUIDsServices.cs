/*
 * Holds one fixed window GUID string in a nested holder class, which the constructor creates once
 * and the Windows property returns.
 */
using EnvDTE;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
	public class GUIDsServices
	{
		public class WindowGuids
		{
			public readonly string HelpPage = "{E8B06F52-6D01-11D2-AA7D-00C04F990343}";
		}

		WindowGuids _Windows;

		public GUIDsServices()
		{
			_Windows = new WindowGuids();
		}

		public WindowGuids Windows { get { return _Windows; } }
	}
}
