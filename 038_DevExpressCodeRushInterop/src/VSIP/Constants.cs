/*
 * Groups shell interop sentinel values, size limits and property-name strings as static members of
 * a class that cannot be instantiated. Callers pass these to, or compare them with, values from
 * the shell's interfaces. The pointer-sized sentinels are static readonly IntPtr fields because
 * new IntPtr(...) is not a constant expression; every other member is const.
 */
using System;

namespace DevExpress.CodeRush.Interop.VSIP
{
	public sealed class Constants
	{
		private Constants()
		{
		}

		#region Constants for values passed in VSCOOKIE
		public static readonly IntPtr DOCDATAEXISTING_UNKNOWN = new IntPtr(-1);
		#endregion
		#region Constants for values passed in VSITEMID
		/// <summary>
		/// These item ids are negative int sentinels. Where a call takes the item id as uint, a
		/// cast such as unchecked((uint)VSITEMID_ROOT) gives 0xFFFFFFFE.
		/// </summary>
		public const int VSITEMID_NIL = -1;
		public const int VSITEMID_ROOT = -2;
		public const int VSITEMID_SELECTION = -3;
		#endregion
		#region Constants for values passed in VSHPROPID
		/// <summary>
		/// The hierarchy pair and the selection-container pair share the values -1 and -2. They are
		/// told apart only by which argument receives them.
		/// </summary>
		public static readonly IntPtr HIERARCHY_DONTCHANGE = new IntPtr(-1);
		public static readonly IntPtr HIERARCHY_DONTPROPAGAT = new IntPtr(-2);
		public static readonly IntPtr SELCONTAINER_DONTCHANGE = new IntPtr(-1);
		public static readonly IntPtr SELCONTAINER_DONTPROPAGATE = new IntPtr(-2);
		#endregion
		#region Constants for values passed/returned in VSASTATEITEM
		public const uint GETOBJS_ALL = 1;
		public const uint GETOBJS_SELECTED = 2;
		#endregion
		#region Constants for values passed/returned in VSObjectSelectionMask
		public const uint SELOBJS_ACTIVATE_WINDOW = 1;
		#endregion
		#region Constants for values passed/returned in VSHPROJICON
		public const ushort VSHPROJICON_WIDTH = 16;
		#endregion
		#region Constants for values passed/returned in VSSHELLUSERSETTINGS
		public const int MAX_FILE_TYPE = 24;
		#endregion
		#region Constants for values passed/returned in TEXTDOCUSERSETTINGS
		public const int MAX_EDITOR_TAB_SIZE = 60;
		#endregion
		#region Constants for values passed/returned in LOGVIEW
		public const string ViewCol = "ViewCol";
		public const string HWND = "HWND";
		public const string LOGFONTW = "LOGFONTW";
		public const string HANDLE = "HANDLE";
		public const string FontInfo = "FontInfo";
		public const string CharIndex = "CharIndex";
		public const string INITVIEW = "INITVIEW";
		public const string VSITEMID = "VSITEMID";
		public const string VSCOOKIE = "VSCOOKIE";
		#endregion
	}
}
