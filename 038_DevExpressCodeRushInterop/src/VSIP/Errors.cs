/*
 * Turns an HRESULT into readable text and defines the editor's and regular-expression engine's
 * error HRESULTs as int constants. GetErrorDescription splits the value with HResult.GetFacility
 * and HResult.GetCode, then looks the code up in a table chosen by facility. Facility 0 covers the
 * general COM errors, 7 covers the Win32-based ones, and 4 covers the editor's buffer, marker,
 * view and undo errors. Any other facility or code gives String.Empty. The method and the
 * constants share no state.
 */
using System;
using DevExpress.ZenmeRix.Win32;

namespace DevExpress.CodeRush.Interop.VSIP
{
	public sealed class Errors
	{
		private Errors()
		{
		}

		/// <summary>
		/// Returns a "NAME: description" string for a listed HRESULT, or String.Empty otherwise.
		/// Every return path yields a string literal or String.Empty, so the result is never null.
		/// </summary>
		public static string GetErrorDescription(int hRetVal)
		{
			// The facility selects the code table. The same low code can mean different errors in
			// different facilities: 0x4001 gives E_NOTIMPL under facility 0, but
			// UNDO_E_CLIENTABORT's text under facility 4.
			int facility = HResult.GetFacility(hRetVal);
			switch (facility)
			{
				case 0:
					// The variable facility is reused here to hold the code part. After this line
					// it no longer holds the facility.
					facility = HResult.GetCode(hRetVal);
					switch (facility)
					{
						// Under the standard HRESULT layout, E_NOTIMPL (0x80004001) has facility 0
						// and code 0x4001, so it lands on this case.
						case 0x4001:
							return "E_NOTIMPL: Not implemented";
						case 0x4002:
							return "E_NOINTERFACE: No such interface supported";
						case 0x4003:
							return "E_POINTER: Invalid pointer";
						case 0x4004:
							return "E_ABORT: Operation aborted";
						case 0x4005:
							return "E_FAIL: Unspecified error";
						case 0xFFFF:
							return "E_UNEXPECTED: Catastrophic failure";
					}
					// An unlisted code breaks out of the outer switch and reaches the final
					// return. No other facility's table is tried.
					break;

				// Facility 7 carries Win32 error numbers as its code. For example, E_ACCESSDENIED
				// (0x80070005) has code 5 and matches the first case below.
				case 7:
					facility = HResult.GetCode(hRetVal);
					switch (facility)
					{
						case 0x0005:
							return "E_ACCESSDENIED: General access denied error";
						case 0x0006:
							return "E_HANDLE: Invalid handle";
						case 0x000E:
							return "E_OUTOFMEMORY: Ran out of memory";
						case 0x0057:
							return "E_INVALIDARG: One or more arguments are invalid";
					}
					break;

				// Facility 4 holds the editor codes defined below. For example, BUFFER_E_READONLY
				// (0x80041001) has code 0x1001. The high digit of the code separates the groups:
				// 0x1xxx for buffer and marker, 0x2xxx for view, and 0x3xxx and 0x4xxx for undo.
				case 4:
					facility = HResult.GetCode(hRetVal);
					switch (facility)
					{
						case 0x1001:
							return "BUFFER_E_READONLY: The buffer has been marked as read-only";
						case 0x1002:
							return "BUFFER_E_READONLY_REGION: A region has been marked as read-only";
						case 0x1003:
							return "BUFFER_E_TIMEOUT: Timed out waiting for access";
						case 0x1004:
							return "BUFFER_E_LOCKED: The buffer was locked for writing";
						case 0x1005:
							return "BUFFER_E_SCC_READONLY: The file backing the buffer is under source code control and checked in";
						case 0x1006:
							return "BUFFER_E_DEST_TOO_SMALL: The memory block passed in was too small";
						case 0x1007:
							return "MARKER_E_INVALIDATED: You're trying to manipulate an invalid marker";
						case 0x1008:
							return "MARKER_E_BUFFERDESTROYED: You're trying to manipulate a markers whose buffer has been destroyed";
						case 0x2001:
							return "VIEW_E_NO_BOOKMARKS: There are no bookmarks to navigate to or delete";
						case 0x2002:
							return "VIEW_E_NO_DEBUGGER: There's no debugger available to handle the requested command";
						case 0x2003:
							return "VIEW_E_USERREADONLY: This file cannot be modified in the editor";
						case 0x2004:
							return "VIEW_E_LOCATION_HIDDEN: The location you referenced (moving selection to, scrolling into view, etc.) is not presently visible in this view.  Can happen during restricted view, outlining, etc.";
						case 0x3001:
							return "LINKEDUNDO_E_INTERVENING_ACTION: A parent action failed due to another action not being at the top of the stack. This will be returned from our IOleUndoManager implementation when an undo is attempted but fails.";
						case 0x4001:
							return "UNDO_E_CLIENTABORT: A parent action failed due to another action not being at the top of the stack. This will be returned from our IOleUndoManager implementation when an undo is attempted but fails.";
					}
					break;
			}
			// Reached for any facility other than 0, 4 and 7, and for any unlisted code within
			// those three.
			return String.Empty;
		}

		#region Error returns from editor (which follow the usual COM rules) rippled from VSIP's textmgr.idl
		/// <summary>
		/// These hex literals exceed int.MaxValue, so unchecked is needed. The cast keeps the bits
		/// and gives a negative int, matching how COM methods return an HRESULT. A test such as hr
		/// == Errors.BUFFER_E_READONLY therefore compares directly.
		/// </summary>
		public const int BUFFER_E_READONLY = unchecked((int)0x80041001);
		public const int BUFFER_E_READONLY_REGION = unchecked((int)0x80041002);
		public const int BUFFER_E_TIMEOUT = unchecked((int)0x80041003);
		public const int BUFFER_E_LOCKED = unchecked((int)0x80041004);
		public const int BUFFER_E_SCC_READONLY = unchecked((int)0x80041005);
		public const int BUFFER_E_DEST_TOO_SMALL = unchecked((int)0x80041006);
		public const int MARKER_E_INVALIDATED = unchecked((int)0x80041007);
		public const int MARKER_E_BUFFERDESTROYED = unchecked((int)0x80041008);
		public const int VIEW_E_NO_BOOKMARKS = unchecked((int)0x80042001);
		public const int VIEW_E_NO_DEBUGGER = unchecked((int)0x80042002);
		public const int VIEW_E_USERREADONLY = unchecked((int)0x80042003);
		public const int VIEW_E_LOCATION_HIDDEN = unchecked((int)0x80042004);
		public const int LINKEDUNDO_E_INTERVENING_ACTION = unchecked((int)0x80043001);
		public const int UNDO_E_CLIENTABORT = unchecked((int)0x80044001);
		public const int TIP_S_ONLYIFNOMARKER = unchecked((int)0x80044001);

		#region Error values for Regular Expression engine
		/// <summary>
		/// These values share facility 4 with the editor errors, but their codes 0x0001 to 0x000E
		/// have no case in GetErrorDescription. For example, RE_E_SYNTAXERROR (0x80040002) gets
		/// String.Empty.
		/// </summary>
		public const int RE_E_INTERNALERROR = unchecked((int)0x80040001);
		public const int RE_E_SYNTAXERROR = unchecked((int)0x80040002);
		public const int RE_E_STACKOVERFLOW = unchecked((int)0x80040003);
		public const int RE_E_MISSINGARG = unchecked((int)0x80040004);
		public const int RE_E_POWERARGOUTOFRANGE = unchecked((int)0x80040005);
		public const int RE_E_ESCAPEMISSINGARG = unchecked((int)0x80040006);
		public const int RE_E_SPECIALUNKNOWN = unchecked((int)0x80040007);
		public const int RE_E_TAGOUTOFRANGE = unchecked((int)0x80040008);
		public const int RE_E_SETMISSINGCLOSE = unchecked((int)0x80040009);
		public const int RE_E_TAGMISSINGCLOSE = unchecked((int)0x8004000A);
		public const int RE_E_TOOMANYTAGS = unchecked((int)0x8004000B);
		public const int RE_E_EMPTYSET = unchecked((int)0x8004000C);
		public const int RE_E_GROUPMISSINGCLOSE = unchecked((int)0x8004000D);
		public const int RE_E_REPLACETEXT = unchecked((int)0x8004000E);
		#endregion
		#endregion
	}
}
