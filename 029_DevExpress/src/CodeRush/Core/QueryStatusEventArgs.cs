/*
 * Carries one command status query: the Action being asked about, which text the caller wants, and
 * the current OLE command flags and text. Handlers change Text or CommandFlags. Each setter marks
 * its dirty flag only when the value really differs, so the internal TextDirty and
 * CommandFlagsDirty report which results changed. The obsolete members translate to and from the
 * EnvDTE status enums through the same setters.
 */
using System;
using System.ComponentModel;
using EnvDTE;
using DevExpress.CodeRush.Interop.OLE;

namespace DevExpress.CodeRush.Core
{
	public class QueryStatusEventArgs : EventArgs
	{
		OLECMDF _CommandFlags;
		string _Text;
		Action _Action;
		OLECMDTEXTF _CommandTextFlags;
		/// <summary>
		/// These record whether a handler changed Text or CommandFlags since the last SetValues or
		/// ClearValues.
		/// </summary>
		bool _TextDirty;
		bool _CommandFlagsDirty;

		internal QueryStatusEventArgs()
			: base()
		{ ClearValues(); }

		internal QueryStatusEventArgs(Action action, OLECMDTEXTF commandTextFlags, OLECMDF commandFlags, string actionText)
			: base()
		{ SetValues(action, commandTextFlags, commandFlags, actionText); }

		internal void ClearValues()
		{
			_Action = null;
			_CommandTextFlags = 0;
			_CommandFlags = 0;
			_Text = null;
			_TextDirty = false;
			_CommandFlagsDirty = false;
		}

		internal void SetValues(Action action, OLECMDTEXTF commandTextFlags, OLECMDF commandFlags, string ActionText)
		{
			_Action = action;
			_CommandTextFlags = commandTextFlags;
			_CommandFlags = commandFlags;
			_Text = ActionText;
			// The dirty flags are reset here so that a refilled instance does not report changes
			// left over from an earlier query.
			_TextDirty = false;
			_CommandFlagsDirty = false;
		}

		internal bool TextDirty
		{ get { return _TextDirty; } }

		internal bool CommandFlagsDirty
		{ get { return _CommandFlagsDirty; } }

		public Action Action
		{ get { return _Action; } }

		public OLECMDTEXTF CommandTextFlags
		{ get { return _CommandTextFlags; } }

		public String Text
		{
			get { return _Text; }
			set
			{
				// This is a case-sensitive, culture-aware compare that treats two nulls as equal.
				// Assigning the same text, or null over null, leaves the flag clear, while "Open"
				// to "open" marks it dirty.
				if (String.Compare(_Text, value, false) == 0)
					return;
				_Text = value;
				_TextDirty = true;
			}
		}

		public OLECMDF CommandFlags
		{
			get { return _CommandFlags; }
			set
			{
				// Writing the current flags back is a no-op and does not mark them dirty.
				if (_CommandFlags == value)
					return;
				_CommandFlags = value;
				_CommandFlagsDirty = true;
			}
		}

		#region Obsolete
		[Obsolete("Use QueryStatusEventArgs.Action")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Action Command
		{ get { return _Action; } }

		[Obsolete("Use CommandTextFlags instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public vsCommandStatusTextWanted NeededText
		{
			get
			{
				// The three known text flags map one to one. Any other value, including combined
				// flags, falls back to vsCommandStatusTextWantedNone.
				switch (CommandTextFlags)
				{
					case OLECMDTEXTF.OLECMDTEXTF_NONE:
						return vsCommandStatusTextWanted.vsCommandStatusTextWantedNone;
					case OLECMDTEXTF.OLECMDTEXTF_NAME:
						return vsCommandStatusTextWanted.vsCommandStatusTextWantedName;
					case OLECMDTEXTF.OLECMDTEXTF_STATUS:
						return vsCommandStatusTextWanted.vsCommandStatusTextWantedStatus;
					default:
						return vsCommandStatusTextWanted.vsCommandStatusTextWantedNone;
				}
			}
		}

		[Obsolete("Use CommandFlags instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public vsCommandStatus Status
		{
			get
			{
				// The DTE status is built bit by bit from five known OLE flags, and other OLE bits
				// are dropped. For example, SUPPORTED|ENABLED yields
				// vsCommandStatusSupported|vsCommandStatusEnabled.
				vsCommandStatus result = 0;
				if ((CommandFlags & OLECMDF.OLECMDF_SUPPORTED) == OLECMDF.OLECMDF_SUPPORTED)
					result |= vsCommandStatus.vsCommandStatusSupported;
				if ((CommandFlags & OLECMDF.OLECMDF_INVISIBLE) == OLECMDF.OLECMDF_INVISIBLE)
					result |= vsCommandStatus.vsCommandStatusInvisible;
				if ((CommandFlags & OLECMDF.OLECMDF_ENABLED) == OLECMDF.OLECMDF_ENABLED)
					result |= vsCommandStatus.vsCommandStatusEnabled;
				if ((CommandFlags & OLECMDF.OLECMDF_NINCHED) == OLECMDF.OLECMDF_NINCHED)
					result |= vsCommandStatus.vsCommandStatusNinched;
				if ((CommandFlags & OLECMDF.OLECMDF_LATCHED) == OLECMDF.OLECMDF_LATCHED)
					result |= vsCommandStatus.vsCommandStatusLatched;
				return result;
			}
			set
			{
				// The reverse mapping goes through the CommandFlags setter, so the dirty flag is
				// set only when the translated flags differ from the current ones.
				OLECMDF newFlags = (OLECMDF)0;
				if ((value & vsCommandStatus.vsCommandStatusSupported) == vsCommandStatus.vsCommandStatusSupported)
					newFlags |= OLECMDF.OLECMDF_SUPPORTED;
				if ((value & vsCommandStatus.vsCommandStatusInvisible) == vsCommandStatus.vsCommandStatusInvisible)
					newFlags |= OLECMDF.OLECMDF_INVISIBLE;
				if ((value & vsCommandStatus.vsCommandStatusEnabled) == vsCommandStatus.vsCommandStatusEnabled)
					newFlags |= OLECMDF.OLECMDF_ENABLED;
				if ((value & vsCommandStatus.vsCommandStatusNinched) == vsCommandStatus.vsCommandStatusNinched)
					newFlags |= OLECMDF.OLECMDF_NINCHED;
				if ((value & vsCommandStatus.vsCommandStatusLatched) == vsCommandStatus.vsCommandStatusLatched)
					newFlags |= OLECMDF.OLECMDF_LATCHED;
				CommandFlags = newFlags;
			}
		}

		[Obsolete("Use Text instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object ActionText
		{
			get { return Text; }
			// A non-string value becomes null through the as cast before it reaches the Text
			// setter's change check.
			set { Text = value as string; }
		}

		[Obsolete("Use SetValues(Action action, OLECMDTEXTF commandTextFlags, OLECMDF commandFlags, string ActionText) instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void SetValues(Action action, vsCommandStatusTextWanted neededText, vsCommandStatus status, object actionText)
		{
			_Action = action;
			// The switch has no default, so an unknown neededText keeps the previous
			// _CommandTextFlags.
			switch (neededText)
			{
				case vsCommandStatusTextWanted.vsCommandStatusTextWantedNone:
					_CommandTextFlags = OLECMDTEXTF.OLECMDTEXTF_NONE;
					break;
				case vsCommandStatusTextWanted.vsCommandStatusTextWantedName:
					_CommandTextFlags = OLECMDTEXTF.OLECMDTEXTF_NAME;
					break;
				case vsCommandStatusTextWanted.vsCommandStatusTextWantedStatus:
					_CommandTextFlags = OLECMDTEXTF.OLECMDTEXTF_STATUS;
					break;
			}
			// Unlike the newer overload, this one assigns through the setters and does not reset
			// the dirty flags. Either flag ends up true if the new value differs from the old one.
			Status = status;
			ActionText = actionText;
		}
		#endregion Obsolete
	}
}
