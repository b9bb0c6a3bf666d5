/*
 * Lists the kinds of value a registry item may carry, from binary data to time.
 */
using System;
using System.Security;
using Microsoft.Win32;

namespace DevExpress.Package.Installer
{
	#region RegistryItemKind	
	public enum RegistryItemKind {
		Binary,
		Bool,
		Currency,
		Date,
		DateTime,
		ExpandString,
        Float,
		Integer,
		String,
		Time,
	}
	#endregion 	
}
