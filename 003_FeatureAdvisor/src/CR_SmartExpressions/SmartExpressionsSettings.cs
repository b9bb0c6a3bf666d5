/*
 * Keeps in-memory settings for three groups of paired-character behavior (parentheses, square
 * brackets and curly braces) and moves them to and from a CodeRush DecoupledStorage, with one
 * section per group. Load reads each value with its DEFAULT_ constant as the fallback,
 * ResetToDefaults assigns those constants directly, and Store clears the storage before rewriting
 * every group. The Visual Studio auto brace completion flag comes from CodeRush.Options in Load
 * and ResetToDefaults rather than from storage, and Store never writes it. With no constructor, a
 * new instance has every flag false until Load or ResetToDefaults runs.
 */
using DevExpress.CodeRush.Core;

namespace CR_SmartExpressions
{
	public class SmartExpressionsSettings
	{
		const string STR_Settings = "Settings";
		/// <summary>
		/// These are the section names, one per group; the value names that follow are shared by
		/// all three sections.
		/// </summary>
		const string STR_SmartParens = "SmartParens";
		const string STR_SmartBrackets = "SmartBrackets";
		const string STR_SmartCurlyBrackets = "SmartCurlyBrackets";
		const string STR_Enabled = "Enabled";
		const string STR_AutoComplete = "AutoComplete";
		const string STR_AllowTypecastParens = "AllowTypecastParens";
		const string STR_EasyDelete = "EasyDelete";
		const string STR_IgnoreClosing = "IgnoreClosing";
		const string STR_SmartSemiColon = "SmartSemiColon";
		const string STR_InsertExtraPadding = "InsertExtraPadding";
		const string STR_UseTextFields = "UseTextFields";

		/// <summary>
		/// Load prefers these per-group padding names over the shared InsertExtraPadding name, but
		/// Store never writes them.
		/// </summary>
		const string STR_ParensInsertExtraPadding = "ParensInsertExtraPadding";
		const string STR_BracketsInsertExtraPadding = "BracketsInsertExtraPadding";
		const string STR_CurlyBracketsInsertExtraPadding = "CurlyBracketsInsertExtraPadding";

		/// <summary>
		/// These serve as fallbacks for Load and as values for ResetToDefaults; every feature
		/// starts on except typecast parentheses and extra padding.
		/// </summary>
		const bool DEFAULT_ParensEnabled = true;
		const bool DEFAULT_AutoParens = true;
		const bool DEFAULT_AllowTypecaseParens = false;
		const bool DEFAULT_EasyDeleteParens = true;
		const bool DEFAULT_IgnoreClosingParen = true;
		const bool DEFAULT_SmartSemiColonParen = true;
		const bool DEFAULT_ParensUseTextFields = true;
		const bool DEFAULT_ParensInsertExtraPadding = false;

		const bool DEFAULT_BracketsEnabled = true;
		const bool DEFAULT_AutoBrackets = true;
		const bool DEFAULT_EasyDeleteBrackets = true;
		const bool DEFAULT_IgnoreClosingBracket = true;
		const bool DEFAULT_SmartSemiColonBracket = true;
		const bool DEFAULT_BracketsUseTextFields = true;
		const bool DEFAULT_BracketsInsertExtraPadding = false;

		const bool DEFAULT_CurlyBracketsEnabled = true;
		const bool DEFAULT_AutoCurlyBrackets = true;
		const bool DEFAULT_EasyDeleteCurlyBrackets = true;
		const bool DEFAULT_IgnoreClosingCurlyBracket = true;
		const bool DEFAULT_SmartSemiColonCurlyBracket = true;
		const bool DEFAULT_CurlyBracketsUseTextFields = true;
		const bool DEFAULT_CurlyBracketsInsertExtraPadding = false;

		/// <summary>
		/// Mirrors the CodeRush option as of the last Load or ResetToDefaults; changing it here
		/// never reaches storage.
		/// </summary>
		bool _DisableVSAutoBraceCompletion;
		bool _ParensEnabled;
		bool _AutoParens;
		/// <summary>
		/// Only the parentheses group has a typecast setting, so it stores one more value than each
		/// of the other two groups.
		/// </summary>
		bool _AllowTypecastParens;
		bool _EasyDeleteParens;
		bool _IgnoreClosingParen;
		bool _SmartParensSemiColon;
		bool _ParensUseTextFields;
		bool _ParensInsertExtraPadding;

		bool _BracketsEnabled;
		bool _AutoBrackets;
		bool _EasyDeleteBrackets;
		bool _IgnoreClosingBracket;
		bool _SmartBracketsSemiColon;
		bool _BracketsUseTextFields;
		bool _BracketsInsertExtraPadding;

		/// <summary>
		/// The curly brace group reads and writes under the SmartCurlyBrackets section with the
		/// same value names as the bracket group.
		/// </summary>
		bool _CurlyBracketsEnabled;
		bool _AutoCurlyBrackets;
		bool _EasyDeleteCurlyBrackets;
		bool _IgnoreClosingCurlyBracket;
		bool _SmartCurlyBracketsSemiColon;
		bool _CurlyBracketsUseTextFields;
		bool _CurlyBracketsInsertExtraPadding;

		/// <summary>
		/// Reads 22 stored values after fetching the CodeRush option, each with its matching
		/// DEFAULT_ constant passed as the fallback.
		/// </summary>
		public void Load(DecoupledStorage storage)
		{
			// This is read before the storage values; the storage argument must not be null,
			// because every later read calls into it.
			_DisableVSAutoBraceCompletion = CodeRush.Options.GetDisableVSAutoBraceCompletion();

			_ParensEnabled = storage.ReadBoolean(STR_SmartParens, STR_Enabled, DEFAULT_ParensEnabled);
			_AutoParens = storage.ReadBoolean(STR_SmartParens, STR_AutoComplete, DEFAULT_AutoParens);
			_AllowTypecastParens = storage.ReadBoolean(STR_SmartParens, STR_AllowTypecastParens, DEFAULT_AllowTypecaseParens);
			_EasyDeleteParens = storage.ReadBoolean(STR_SmartParens, STR_EasyDelete, DEFAULT_EasyDeleteParens);
			_IgnoreClosingParen = storage.ReadBoolean(STR_SmartParens, STR_IgnoreClosing, DEFAULT_IgnoreClosingParen);
			_SmartParensSemiColon = storage.ReadBoolean(STR_SmartParens, STR_SmartSemiColon, DEFAULT_SmartSemiColonParen);
			_ParensUseTextFields = storage.ReadBoolean(STR_SmartParens, STR_UseTextFields, DEFAULT_ParensUseTextFields);

			// The per-group name wins when present; otherwise the shared InsertExtraPadding name
			// is read, falling back to false. After a Store, which clears storage and writes only
			// the shared name, the else branch is taken.
			if (storage.ValueExists(STR_SmartParens, STR_ParensInsertExtraPadding))
				_ParensInsertExtraPadding = storage.ReadBoolean(STR_SmartParens, STR_ParensInsertExtraPadding, DEFAULT_ParensInsertExtraPadding);
			else
				_ParensInsertExtraPadding = storage.ReadBoolean(STR_SmartParens, STR_InsertExtraPadding, DEFAULT_ParensInsertExtraPadding);


			// The bracket group reads the same value names as parentheses, minus
			// AllowTypecastParens, from the SmartBrackets section.
			_BracketsEnabled = storage.ReadBoolean(STR_SmartBrackets, STR_Enabled, DEFAULT_BracketsEnabled);
			_AutoBrackets = storage.ReadBoolean(STR_SmartBrackets, STR_AutoComplete, DEFAULT_AutoBrackets);
			_EasyDeleteBrackets = storage.ReadBoolean(STR_SmartBrackets, STR_EasyDelete, DEFAULT_EasyDeleteBrackets);
			_IgnoreClosingBracket = storage.ReadBoolean(STR_SmartBrackets, STR_IgnoreClosing, DEFAULT_IgnoreClosingBracket);
			_SmartBracketsSemiColon = storage.ReadBoolean(STR_SmartBrackets, STR_SmartSemiColon, DEFAULT_SmartSemiColonBracket);
			_BracketsUseTextFields = storage.ReadBoolean(STR_SmartBrackets, STR_UseTextFields, DEFAULT_BracketsUseTextFields);

			// Same precedence as for parentheses: the per-group name first, then the shared name.
			if (storage.ValueExists(STR_SmartBrackets, STR_BracketsInsertExtraPadding))
				_BracketsInsertExtraPadding = storage.ReadBoolean(STR_SmartBrackets, STR_BracketsInsertExtraPadding, DEFAULT_BracketsInsertExtraPadding);
			else
				_BracketsInsertExtraPadding = storage.ReadBoolean(STR_SmartBrackets, STR_InsertExtraPadding, DEFAULT_BracketsInsertExtraPadding);


			// The curly brace group reads the same six shared value names as the bracket group,
			// from SmartCurlyBrackets.
			_CurlyBracketsEnabled = storage.ReadBoolean(STR_SmartCurlyBrackets, STR_Enabled, DEFAULT_CurlyBracketsEnabled);
			_AutoCurlyBrackets = storage.ReadBoolean(STR_SmartCurlyBrackets, STR_AutoComplete, DEFAULT_AutoCurlyBrackets);
			_EasyDeleteCurlyBrackets = storage.ReadBoolean(STR_SmartCurlyBrackets, STR_EasyDelete, DEFAULT_EasyDeleteCurlyBrackets);
			_IgnoreClosingCurlyBracket = storage.ReadBoolean(STR_SmartCurlyBrackets, STR_IgnoreClosing, DEFAULT_IgnoreClosingCurlyBracket);
			_SmartCurlyBracketsSemiColon = storage.ReadBoolean(STR_SmartCurlyBrackets, STR_SmartSemiColon, DEFAULT_SmartSemiColonCurlyBracket);
			_CurlyBracketsUseTextFields = storage.ReadBoolean(STR_SmartCurlyBrackets, STR_UseTextFields, DEFAULT_CurlyBracketsUseTextFields);

			// Same precedence again; with neither name stored, the result is
			// DEFAULT_CurlyBracketsInsertExtraPadding, which is false.
			if (storage.ValueExists(STR_SmartCurlyBrackets, STR_CurlyBracketsInsertExtraPadding))
				_CurlyBracketsInsertExtraPadding = storage.ReadBoolean(STR_SmartCurlyBrackets, STR_CurlyBracketsInsertExtraPadding, DEFAULT_CurlyBracketsInsertExtraPadding);
			else
				_CurlyBracketsInsertExtraPadding = storage.ReadBoolean(STR_SmartCurlyBrackets, STR_InsertExtraPadding, DEFAULT_CurlyBracketsInsertExtraPadding);
		}

		public void ResetToDefaults()
		{
			// This is refreshed on reset as well, so a reset reflects the current CodeRush option
			// rather than any stored value.
			_DisableVSAutoBraceCompletion = CodeRush.Options.GetDisableVSAutoBraceCompletion();

			// Only fields change here; storage stays as it was until Store is called.
			_ParensEnabled = DEFAULT_ParensEnabled;
			_AutoParens = DEFAULT_AutoParens;
			_AllowTypecastParens = DEFAULT_AllowTypecaseParens;
			_EasyDeleteParens = DEFAULT_EasyDeleteParens;
			_IgnoreClosingParen = DEFAULT_IgnoreClosingParen;
			_SmartParensSemiColon = DEFAULT_SmartSemiColonParen;
			_ParensUseTextFields = DEFAULT_ParensUseTextFields;
			_ParensInsertExtraPadding = DEFAULT_ParensInsertExtraPadding;

			_BracketsEnabled = DEFAULT_BracketsEnabled;
			_AutoBrackets = DEFAULT_AutoBrackets;
			_EasyDeleteBrackets = DEFAULT_EasyDeleteBrackets;
			_IgnoreClosingBracket = DEFAULT_IgnoreClosingBracket;
			_SmartBracketsSemiColon = DEFAULT_SmartSemiColonBracket;
			_BracketsUseTextFields = DEFAULT_BracketsUseTextFields;
			_BracketsInsertExtraPadding = DEFAULT_BracketsInsertExtraPadding;

			_CurlyBracketsEnabled = DEFAULT_CurlyBracketsEnabled;
			_AutoCurlyBrackets = DEFAULT_AutoCurlyBrackets;
			_EasyDeleteCurlyBrackets = DEFAULT_EasyDeleteCurlyBrackets;
			_IgnoreClosingCurlyBracket = DEFAULT_IgnoreClosingCurlyBracket;
			_SmartCurlyBracketsSemiColon = DEFAULT_SmartSemiColonCurlyBracket;
			_CurlyBracketsUseTextFields = DEFAULT_CurlyBracketsUseTextFields;
			_CurlyBracketsInsertExtraPadding = DEFAULT_CurlyBracketsInsertExtraPadding;
		}

		/// <summary>
		/// Replaces the storage content with the current fields; property changes persist only once
		/// this runs.
		/// </summary>
		public void Store(DecoupledStorage storage)
		{
			// Clearing first drops every value not rewritten below, including the per-group
			// padding names.
			storage.Clear();
			// Writes 22 values, eight for parentheses and seven each for brackets and curly
			// braces, matching the count Load reads.
			storage.WriteBoolean(STR_SmartParens, STR_Enabled, _ParensEnabled);
			storage.WriteBoolean(STR_SmartParens, STR_AutoComplete, _AutoParens);
			storage.WriteBoolean(STR_SmartParens, STR_AllowTypecastParens, _AllowTypecastParens);
			storage.WriteBoolean(STR_SmartParens, STR_EasyDelete, _EasyDeleteParens);
			storage.WriteBoolean(STR_SmartParens, STR_IgnoreClosing, _IgnoreClosingParen);
			storage.WriteBoolean(STR_SmartParens, STR_SmartSemiColon, _SmartParensSemiColon);
			storage.WriteBoolean(STR_SmartParens, STR_UseTextFields, _ParensUseTextFields);
			// Padding is saved under the shared name, which Load falls back to when no per-group
			// name exists.
			storage.WriteBoolean(STR_SmartParens, STR_InsertExtraPadding, _ParensInsertExtraPadding);

			storage.WriteBoolean(STR_SmartBrackets, STR_Enabled, _BracketsEnabled);
			storage.WriteBoolean(STR_SmartBrackets, STR_AutoComplete, _AutoBrackets);
			storage.WriteBoolean(STR_SmartBrackets, STR_EasyDelete, _EasyDeleteBrackets);
			storage.WriteBoolean(STR_SmartBrackets, STR_IgnoreClosing, _IgnoreClosingBracket);
			storage.WriteBoolean(STR_SmartBrackets, STR_SmartSemiColon, _SmartBracketsSemiColon);
			storage.WriteBoolean(STR_SmartBrackets, STR_UseTextFields, _BracketsUseTextFields);
			storage.WriteBoolean(STR_SmartBrackets, STR_InsertExtraPadding, _BracketsInsertExtraPadding);

			storage.WriteBoolean(STR_SmartCurlyBrackets, STR_Enabled, _CurlyBracketsEnabled);
			storage.WriteBoolean(STR_SmartCurlyBrackets, STR_AutoComplete, _AutoCurlyBrackets);
			storage.WriteBoolean(STR_SmartCurlyBrackets, STR_EasyDelete, _EasyDeleteCurlyBrackets);
			storage.WriteBoolean(STR_SmartCurlyBrackets, STR_IgnoreClosing, _IgnoreClosingCurlyBracket);
			storage.WriteBoolean(STR_SmartCurlyBrackets, STR_SmartSemiColon, _SmartCurlyBracketsSemiColon);
			storage.WriteBoolean(STR_SmartCurlyBrackets, STR_UseTextFields, _CurlyBracketsUseTextFields);
			storage.WriteBoolean(STR_SmartCurlyBrackets, STR_InsertExtraPadding, _CurlyBracketsInsertExtraPadding);
		}

		/// <summary>
		/// True only on Visual Studio 2013 or later while the flag here is false. It reads through
		/// the DisableVSAutoBraceCompletion property, so assigning that property changes the result
		/// at once.
		/// </summary>
		public bool NeedDisableAll
		{
			get
			{
				return CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2013) && !DisableVSAutoBraceCompletion;
			}
		}
		public bool DisableVSAutoBraceCompletion
		{
			get
			{
				return _DisableVSAutoBraceCompletion;
			}
			// The new value stays in memory: Store does not write it, and the next Load or
			// ResetToDefaults replaces it from CodeRush.Options.
			set
			{
				if (_DisableVSAutoBraceCompletion == value)
					return;
				_DisableVSAutoBraceCompletion = value;
			}
		}
		public bool ParensEnabled
		{
			get
			{
				return _ParensEnabled;
			}
			// Like every setter in this class, it assigns only when the value differs and raises
			// nothing, so changes persist only through a later Store.
			set
			{
				if (_ParensEnabled == value)
					return;
				_ParensEnabled = value;
			}
		}
		public bool AutoParens
		{
			get
			{
				return _AutoParens;
			}
			set
			{
				if (_AutoParens == value)
					return;
				_AutoParens = value;
			}
		}
		/// <summary>
		/// Applies to parentheses only; it is kept under SmartParens/AllowTypecastParens and is off
		/// by default.
		/// </summary>
		public bool AllowTypecastParens
		{
			get
			{
				return _AllowTypecastParens;
			}
			set
			{
				if (_AllowTypecastParens == value)
					return;
				_AllowTypecastParens = value;
			}
		}
		public bool EasyDeleteParens
		{
			get
			{
				return _EasyDeleteParens;
			}
			set
			{
				if (_EasyDeleteParens == value)
					return;
				_EasyDeleteParens = value;
			}
		}
		public bool IgnoreClosingParen
		{
			get
			{
				return _IgnoreClosingParen;
			}
			set
			{
				if (_IgnoreClosingParen == value)
					return;
				_IgnoreClosingParen = value;
			}
		}
		public bool SmartParensSemiColon
		{
			get
			{
				return _SmartParensSemiColon;
			}
			set
			{
				if (_SmartParensSemiColon == value)
					return;
				_SmartParensSemiColon = value;
			}
		}
		public bool ParensUseTextFields
		{
			get
			{
				return _ParensUseTextFields;
			}
			set
			{
				if (_ParensUseTextFields == value)
					return;
				_ParensUseTextFields = value;
			}
		}
		/// <summary>
		/// Load fills this from SmartParens/ParensInsertExtraPadding when that value exists, else
		/// from SmartParens/InsertExtraPadding; Store writes only the latter.
		/// </summary>
		public bool ParensInsertExtraPadding
		{
			get
			{
				return _ParensInsertExtraPadding;
			}
			set
			{
				if (_ParensInsertExtraPadding == value)
					return;

				_ParensInsertExtraPadding = value;
			}
		}
		/// <summary>
		/// Saved under the SmartBrackets section, using the same Enabled value name as the other
		/// two groups.
		/// </summary>
		public bool BracketsEnabled
		{
			get
			{
				return _BracketsEnabled;
			}
			set
			{
				if (_BracketsEnabled == value)
					return;
				_BracketsEnabled = value;
			}
		}
		public bool AutoBrackets
		{
			get
			{
				return _AutoBrackets;
			}
			set
			{
				if (_AutoBrackets == value)
					return;
				_AutoBrackets = value;
			}
		}
		public bool EasyDeleteBrackets
		{
			get
			{
				return _EasyDeleteBrackets;
			}
			set
			{
				if (_EasyDeleteBrackets == value)
					return;

				_EasyDeleteBrackets = value;
			}
		}
		public bool IgnoreClosingBracket
		{
			get
			{
				return _IgnoreClosingBracket;
			}
			set
			{
				if (_IgnoreClosingBracket == value)
					return;

				_IgnoreClosingBracket = value;
			}
		}
		public bool SmartBracketsSemiColon
		{
			get
			{
				return _SmartBracketsSemiColon;
			}
			set
			{
				if (_SmartBracketsSemiColon == value)
					return;
				_SmartBracketsSemiColon = value;
			}
		}
		public bool BracketsUseTextFields
		{
			get
			{
				return _BracketsUseTextFields;
			}
			set
			{
				if (_BracketsUseTextFields == value)
					return;

				_BracketsUseTextFields = value;
			}
		}
		/// <summary>
		/// Uses the same two-name lookup as parentheses, trying BracketsInsertExtraPadding before
		/// InsertExtraPadding in SmartBrackets.
		/// </summary>
		public bool BracketsInsertExtraPadding
		{
			get
			{
				return _BracketsInsertExtraPadding;
			}
			set
			{
				if (_BracketsInsertExtraPadding == value)
					return;

				_BracketsInsertExtraPadding = value;
			}
		}

		/// <summary>
		/// Saved under SmartCurlyBrackets; like the bracket group, this group has no typecast
		/// setting.
		/// </summary>
		public bool CurlyBracketsEnabled
		{
			get
			{
				return _CurlyBracketsEnabled;
			}
			set
			{
				if (_CurlyBracketsEnabled == value)
					return;

				_CurlyBracketsEnabled = value;
			}
		}
		public bool AutoCurlyBrackets
		{
			get
			{
				return _AutoCurlyBrackets;
			}
			set
			{
				if (_AutoCurlyBrackets == value)
					return;

				_AutoCurlyBrackets = value;
			}
		}
		public bool EasyDeleteCurlyBrackets
		{
			get
			{
				return _EasyDeleteCurlyBrackets;
			}
			set
			{
				if (_EasyDeleteCurlyBrackets == value)
					return;

				_EasyDeleteCurlyBrackets = value;
			}
		}
		/// <summary>
		/// Defaults to true, as do the IgnoreClosing flags of the other two groups.
		/// </summary>
		public bool IgnoreClosingCurlyBracket
		{
			get
			{
				return _IgnoreClosingCurlyBracket;
			}
			set
			{
				if (_IgnoreClosingCurlyBracket == value)
					return;
				_IgnoreClosingCurlyBracket = value;
			}
		}
		public bool SmartCurlyBracketsSemiColon
		{
			get
			{
				return _SmartCurlyBracketsSemiColon;
			}
			set
			{
				if (_SmartCurlyBracketsSemiColon == value)
					return;
				_SmartCurlyBracketsSemiColon = value;
			}
		}
		public bool CurlyBracketsUseTextFields
		{
			get
			{
				return _CurlyBracketsUseTextFields;
			}
			set
			{
				if (_CurlyBracketsUseTextFields == value)
					return;
				_CurlyBracketsUseTextFields = value;
			}
		}
		/// <summary>
		/// Read from SmartCurlyBrackets/CurlyBracketsInsertExtraPadding when present, else from
		/// SmartCurlyBrackets/InsertExtraPadding; the default is false.
		/// </summary>
		public bool CurlyBracketsInsertExtraPadding
		{
			get
			{
				return _CurlyBracketsInsertExtraPadding;
			}
			set
			{
				if (_CurlyBracketsInsertExtraPadding == value)
					return;

				_CurlyBracketsInsertExtraPadding = value;
			}
		}
	}
}
