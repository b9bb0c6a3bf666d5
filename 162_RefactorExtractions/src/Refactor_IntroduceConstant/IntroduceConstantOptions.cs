/*
 * Holds the Introduce Constant settings: naming defaults, a per-type prefix table, and flags for
 * replacement and placement. The constructor applies ResetToDefaults, so a new instance starts
 * from defaults. Load overwrites each setting from a DecoupledStorage, and Save writes the same
 * keys back. The prefix table maps type names without the System namespace, such as Int32, to
 * prefixes such as INT. It is stored as a count plus indexed name keys, and each name is itself
 * the key for its prefix.
 */
using System;
using DevExpress.CodeRush.Core;
using System.Collections.Specialized;

namespace Refactor_IntroduceConstant
{
	public class IntroduceConstantOptions
	{
		private const string STR_DefaultPosRegionName = "private constants...";
		private const string STR_DefaultConstantName = "Constant";
		
		/// <summary>
		/// Default cap on how many characters of literal text go into a generated name.
		/// </summary>
		private const int INT_DefaultMaxConstantNameLength = 48;

		/// <summary>
		/// Keys are type names without the System namespace; values are the prefixes placed before
		/// a constant's name.
		/// </summary>
		private NameValueCollection _TypePrefixes = null;
		private string _DefaultConstantName;
		private int _MaxConstantNameLength;
		private bool _ReplaceOnce;
		private bool _ReplaceAutomatic;
		private bool _ReplaceWithDialog;
		private bool _UseSuffix;
		private bool _PositionClass;
		private bool _PositionAbove;
		private bool _PositionPicker;
		private bool _PositionRegion;
		private bool _PositionMethod;
		private bool _PromoteTypes;
		private string _PosRegionName;

		public IntroduceConstantOptions()
		{
			ResetToDefaults();
		}

		/// <summary>
		/// Built fresh on each call, so each options object owns its own table and SetTypePrefix on
		/// one does not affect another.
		/// </summary>
		private NameValueCollection CreateDefaultTypePrefixes()
		{
			return new NameValueCollection { { "String", "STR" }, { 
				"Char", "CHAR" }, { "Byte", "BYTE" }, { 
				"SByte", "SBYTE" }, { "Boolean", "BOOL" }, { 
				"Int16", "SHORT" }, {"UInt16", "USHORT" }, { 
				"Int32", "INT" }, { "UInt32", "UINT" }, { 
				"Int64", "LONG" }, { "UInt64", "ULONG" }, { 
				"Single", "FLOAT" }, { "Double", "DBL" }, { 
				"Decimal", "DEC" }};
		}

		/// <summary>
		/// Example: index 0 gives TypeName0, the key holding the first type name.
		/// </summary>
		private string GetTypeNameKey(int index)
		{
			return "TypeName" + index.ToString();
		}

		/// <summary>
		/// Reads PrefixesCount, then for each index reads a type name from TypeName&lt;i&gt; and
		/// its prefix from the key equal to that name. Empty names are skipped, so the table can
		/// hold fewer entries than the count. No storage or a count of 0 gives the built-in table.
		/// </summary>
		private NameValueCollection LoadTypePrefixes(DecoupledStorage storage)
		{
			if (storage == null)
				return CreateDefaultTypePrefixes();

			int typePrefixCount = storage.ReadInt32("General", "PrefixesCount", 0);
			if (typePrefixCount == 0)
				return CreateDefaultTypePrefixes();

			NameValueCollection tempTypePrefixes = new NameValueCollection();
			for (int i = 0; i < typePrefixCount; i++)
			{
				string typeName = storage.ReadString("Types", GetTypeNameKey(i), string.Empty);
				if (typeName != string.Empty)
				{
					string typePrefix = storage.ReadString("Types", typeName, string.Empty);
					tempTypePrefixes.Add(typeName, typePrefix);
				}
			}
			return tempTypePrefixes;
		}

		/// <summary>
		/// LoadTypePrefixes reads only as many indexes as the count written here, so the count and
		/// the keys must stay in step.
		/// </summary>
		private void SaveTypePrefixes(DecoupledStorage storage, NameValueCollection typePrefixes)
		{
			if (storage == null)
				return;

			int count = typePrefixes.Count;
			storage.WriteInt32("General", "PrefixesCount", count);

			for (int i = 0; i < count; i++)
			{
				string key = typePrefixes.GetKey(i);
				string element = typePrefixes[i];
				storage.WriteString("Types", GetTypeNameKey(i), key);
				storage.WriteString("Types", key, element);
			}
		}

		/// <summary>
		/// Starts from defaults, so keys absent from storage keep their default values.
		/// </summary>
		public static IntroduceConstantOptions LoadFrom(DecoupledStorage storage)
		{
			IntroduceConstantOptions options = new IntroduceConstantOptions();
			options.Load(storage);
			return options;
		}

		/// <summary>
		/// Null storage leaves current values unchanged. Each read's fallback matches
		/// ResetToDefaults, so a missing key restores that setting's default rather than keeping
		/// the current value.
		/// </summary>
		public void Load(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			DefaultConstantName = storage.ReadString("General",
				"DefaultConstantName", STR_DefaultConstantName);
			MaxConstantNameLength = storage.ReadInt32("General",
				"MaxConstantNameLength",
				INT_DefaultMaxConstantNameLength);
			ReplaceOnce = storage.ReadBoolean("General", "ReplaceOnce",
				false);
			ReplaceAutomatic = storage.ReadBoolean("General",
				"ReplaceAutomatic", false);
			ReplaceWithDialog = storage.ReadBoolean("General",
				"ReplaceWithDialog", true);
			UseSuffix = storage.ReadBoolean("General", "UseSuffix",
				false);
			PositionClass = storage.ReadBoolean("General", "PositionClass",
				true);
			PositionAbove = storage.ReadBoolean("General", "PositionAbove",
				false);
			PositionPicker = storage.ReadBoolean("General", "PositionPicker",
				false);
			PositionRegion = storage.ReadBoolean("General", "PositionRegion",
				false);
			PositionMethod = storage.ReadBoolean("General", "PositionMethod",
				false);
			PromoteTypes  = storage.ReadBoolean("General", "PromoteTypes",
				true);
			PosRegionName = storage.ReadString("General", "PositionRegionName",
				STR_DefaultPosRegionName);
			// Replaces the whole prefix table; a stored count of 0 yields the built-in table.
			TypePrefixes = LoadTypePrefixes(storage);
		}

		/// <summary>
		/// Writes every key Load reads, under the same section and key names, so the two methods
		/// must change together.
		/// </summary>
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			storage.WriteString("General", "DefaultConstantName",
				DefaultConstantName);
			storage.WriteInt32("General", "MaxConstantNameLength",
				MaxConstantNameLength);
			storage.WriteBoolean("General", "ReplaceOnce", ReplaceOnce);
			storage.WriteBoolean("General", "ReplaceAutomatic",
				ReplaceAutomatic);
			storage.WriteBoolean("General", "ReplaceWithDialog",
				ReplaceWithDialog);
			storage.WriteBoolean("General", "UseSuffix", UseSuffix);
			storage.WriteBoolean("General", "PositionClass", PositionClass);
			storage.WriteBoolean("General", "PositionAbove", PositionAbove);
			storage.WriteBoolean("General", "PositionPicker",
				PositionPicker);
			storage.WriteBoolean("General", "PositionRegion", PositionRegion);
			storage.WriteBoolean("General", "PositionMethod", PositionMethod);
			storage.WriteBoolean("General", "PromoteTypes", PromoteTypes);
			storage.WriteString("General", "PositionRegionName", PosRegionName);
			SaveTypePrefixes(storage, TypePrefixes);
		}

		/// <summary>
		/// The defaults are replacement with a dialog, class-level placement and type promotion on,
		/// with the suffix and the other placement flags off.
		/// </summary>
		public void ResetToDefaults()
		{
			DefaultConstantName = STR_DefaultConstantName;
			MaxConstantNameLength = INT_DefaultMaxConstantNameLength;
			ReplaceOnce = false;
			ReplaceAutomatic = false;
			ReplaceWithDialog = true;
			UseSuffix = false;
			PositionClass = true;
			PositionAbove = false;
			PositionPicker = false;
			PositionRegion = false;
			PositionMethod = false;
			PromoteTypes = true;
			PosRegionName = STR_DefaultPosRegionName;
			ResetTypePrefixesToDefaults();
		}

		public void ResetTypePrefixesToDefaults()
		{
			_TypePrefixes = CreateDefaultTypePrefixes();
		}

		/// <summary>
		/// NameValueCollection.Set replaces the values stored under the name, or adds the name if
		/// it is absent.
		/// </summary>
		public void SetTypePrefix(string name, string prefix)
		{
			_TypePrefixes.Set(name, prefix);
		}

		/// <summary>
		/// A NameValueCollection built with its default constructor compares keys
		/// case-insensitively. Unknown types return null.
		/// </summary>
		public string GetTypePrefix(string name)
		{
			return _TypePrefixes.Get(name);
		}

		/// <summary>
		/// Index-based access for walking the table; valid indexes run from 0 to TypePrefixCount -
		/// 1.
		/// </summary>
		public void GetTypePrefix(int index, out string name, out string prefix)
		{
			name = _TypePrefixes.GetKey(index);
			prefix = _TypePrefixes.Get(name);
		}

		public string DefaultConstantName
		{
			get { return _DefaultConstantName; }
			set { _DefaultConstantName = value; }
		}

		public int MaxConstantNameLength
		{
			get { return _MaxConstantNameLength; }
			set { _MaxConstantNameLength = value; }
		}

		public bool ReplaceOnce
		{
			get { return _ReplaceOnce; }
			set { _ReplaceOnce = value; }
		}

		public bool ReplaceAutomatic
		{
			get { return _ReplaceAutomatic; }
			set { _ReplaceAutomatic = value; }
		}

		public bool ReplaceWithDialog
		{
			get { return _ReplaceWithDialog; }
			set { _ReplaceWithDialog = value; }
		}

		public bool UseSuffix
		{
			get { return _UseSuffix; }
			set { _UseSuffix = value; }
		}

		public bool PositionClass
		{
			get { return _PositionClass; }
			set { _PositionClass = value; }
		}

		public bool PositionAbove
		{
			get { return _PositionAbove; }
			set { _PositionAbove = value; }
		}

		public bool PositionPicker
		{
			get { return _PositionPicker; }
			set { _PositionPicker = value; }
		}

		public bool PositionRegion
		{
			get { return _PositionRegion; }
			set { _PositionRegion = value; }
		}

		public bool PositionMethod
		{
			get { return _PositionMethod; }
			set { _PositionMethod = value; }
		}

		public bool PromoteTypes
		{
			get { return _PromoteTypes; }
			set { _PromoteTypes = value; }
		}

		public string PosRegionName
		{
			get { return _PosRegionName; }
			set { _PosRegionName = value; }
		}

		/// <summary>
		/// Returns a new instance on each read, so changes made to it are not kept.
		/// </summary>
		public static IntroduceConstantOptions Default
		{
			get { return new IntroduceConstantOptions(); }
		}

		/// <summary>
		/// The setter keeps the caller's collection itself, so later changes by the caller show up
		/// here.
		/// </summary>
		public NameValueCollection TypePrefixes
		{
			get { return _TypePrefixes; }
			set { _TypePrefixes = value; }
		}

		public int TypePrefixCount
		{
			get { return _TypePrefixes.Count; }
		}
	}
}
