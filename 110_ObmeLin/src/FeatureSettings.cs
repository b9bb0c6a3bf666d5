/*
 * Holds one feature's settings (state, description, options page, execution count, group and a
 * show-in-options flag) and persists them through DecoupledStorage, with every value stored under
 * a section named by the feature's Name. The constructors chain so that each one ends in the
 * (name, state) constructor, and state defaults to Enabled when not given. Load overwrites
 * everything except Name, so Name must already be set before Load or Save is called. The execution
 * count changes only through IncrementQuery or Load.
 */
using DevExpress.CodeRush.Core;
using System.ComponentModel;

namespace ObmeLin
{
	public class FeatureSettings
	{
		/// <summary>
		/// Key names inside the feature's section; renaming one leaves previously saved values
		/// unreadable under the new key.
		/// </summary>
		private const string STR_State = "State";
		private const string STR_Description = "Description";
		private const string STR_OptionsPage = "OptionsPage";
		private const string STR_QueryCount = "QueryCount";
		private const string STR_Scope = "Scope";
		private const string STR_ShowInFeatureOptions = "ShowInFeatureOptions";

		public FeatureSettings(string name) : this(name, FeatureState.Enabled) { }
		public FeatureSettings(string name, string description) : this(name, description, FeatureState.Enabled) { }
		public FeatureSettings(string name, FeatureState state)
		{
			_Name = name;
			_State = state;
		}
		public FeatureSettings(string name, string description, FeatureState state) : this(name, state)
		{
			_Description = description;
		}
		/// <summary>
		/// Passes -1 as the starting execution count, while the constructors without a count leave
		/// it at 0.
		/// </summary>
		public FeatureSettings(string name, string description, string optionsPage) : this(name, description, optionsPage, -1) { }
		public FeatureSettings(string name, string description, string optionsPage, int queryCount) : this(name, description, FeatureState.Enabled)
		{
			_OptionsPage = optionsPage;
			_QueryCount = queryCount;
		}
		string _Name;
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		string _Description;
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}
		FeatureState _State;
		[Browsable(false)]
		public FeatureState State
		{
			get { return _State; }
			set { _State = value; }
		}
		string _OptionsPage;
		[Browsable(false)]
		public string OptionsPage
		{
			get { return _OptionsPage; }
			set { _OptionsPage = value; }
		}
		/// <summary>
		/// The property has no setter, so only IncrementQuery and Load change this value.
		/// </summary>
		int _QueryCount;
		[DisplayName("Execution Count")]
		public int QueryCount
		{
			get { return _QueryCount; }
		}
		string _FeatureScope;
		[DisplayName("Feature Group")]
		public string FeatureScope
		{
			get { return _FeatureScope; }
			set { _FeatureScope = value; }
		}
		[Browsable(false)]
		public bool ShowInFeatureOptions
		{
			get { return _ShowInFeatureOptions; }
			set { _ShowInFeatureOptions = value; }
		}
		/// <summary>
		/// A null storage is ignored; otherwise each value is written under the section named by
		/// Name, so two features with the same Name overwrite each other's values.
		/// </summary>
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteEnum(Name, STR_State, State);
			storage.WriteInt32(Name, STR_QueryCount, QueryCount);
			storage.WriteString(Name, STR_Description, Description, true);
			storage.WriteString(Name, STR_OptionsPage, OptionsPage, true);
			storage.WriteString(Name, STR_Scope, FeatureScope, true);
			storage.WriteBoolean(Name, STR_ShowInFeatureOptions, ShowInFeatureOptions);
		}
		public void Load(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			// Absent values fall back to Enabled, 0, empty strings and true, so a feature that was
			// never saved loads as enabled and shown in the options.
			State = storage.ReadEnum(Name, STR_State, FeatureState.Enabled);
			_QueryCount = storage.ReadInt32(Name, STR_QueryCount, 0);
			Description = storage.ReadString(Name, STR_Description, string.Empty, true);
			OptionsPage = storage.ReadString(Name, STR_OptionsPage, string.Empty, true);
			FeatureScope = storage.ReadString(Name, STR_Scope, string.Empty, true);
			ShowInFeatureOptions = storage.ReadBoolean(Name, STR_ShowInFeatureOptions, true);
		}
		public void IncrementQuery()
		{
			_QueryCount++;
		}
		/// <summary>
		/// Starts true so that features built in code are shown in the options until Load or a
		/// caller clears it.
		/// </summary>
		private bool _ShowInFeatureOptions = true;
	}
}
