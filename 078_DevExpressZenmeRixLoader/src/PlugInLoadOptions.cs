using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Loader {
	/// <summary>
	/// The user's load settings of one plug-in assembly (when it loads, whether it may load now and
	/// after a restart), kept in the loader's plug-in user data under the assembly's file name.
	/// A value that was never stored is not valid, and the assembly's attribute fills it in.
	/// </summary>
	internal class PlugInLoadOptions {
		const string KEY_LoadType = "LoadType";
		const string KEY_LoadAbility = "LoadAbility";
		const string KEY_LoadAbilityAfterRestart = "LoadAbilityAfterRestart";

		readonly PlugInAssembly _Assembly;
		PlugInLoadType _LoadType = PlugInLoadType.Equilibrium;
		LoadAbilityType _LoadAbility = LoadAbilityType.Available;
		LoadAbilityType _LoadAbilityAfterRestart = LoadAbilityType.Available;
		bool _LoadTypeValid;
		bool _LoadAbilityValid;

		public PlugInLoadOptions(PlugInAssembly assembly) {
			if (assembly == null)
				throw new ArgumentNullException("assembly");
			_Assembly = assembly;
		}
		string Section {
			get { return _Assembly.ShortFileName ?? string.Empty; }
		}
		static bool TryRead<T>(DecoupledStorage storage, string section, string key, out T value) where T : struct {
			value = default(T);
			if (string.IsNullOrEmpty(section) || !storage.ValueExists(section, key))
				return false;
			return Enum.TryParse(storage.ReadString(section, key), out value);
		}
		/// <summary>
		/// The load type the user stored, or Equilibrium (the assembly's default) when none is.
		/// </summary>
		public PlugInLoadType ReadLoadType() {
			DecoupledStorage storage = LoaderEngine.GetPlugInUserDataStorage();
			try {
				PlugInLoadType loadType;
				return TryRead(storage, Section, KEY_LoadType, out loadType) ? loadType : PlugInLoadType.Equilibrium;
			}
			finally {
				LoaderEngine.ReleasePlugInUserDataStorage();
			}
		}
		public void Load() {
			DecoupledStorage storage = LoaderEngine.GetPlugInUserDataStorage();
			try {
				PlugInLoadType loadType;
				_LoadTypeValid = TryRead(storage, Section, KEY_LoadType, out loadType);
				if (_LoadTypeValid)
					_LoadType = loadType;
				LoadAbilityType ability, abilityAfterRestart;
				_LoadAbilityValid = TryRead(storage, Section, KEY_LoadAbility, out ability);
				if (_LoadAbilityValid) {
					_LoadAbility = ability;
					_LoadAbilityAfterRestart = TryRead(storage, Section, KEY_LoadAbilityAfterRestart, out abilityAfterRestart) ? abilityAfterRestart : ability;
				}
			}
			finally {
				LoaderEngine.ReleasePlugInUserDataStorage();
			}
		}
		/// <summary>
		/// Stores the valid values; the others stay unset, so the attribute keeps deciding them.
		/// </summary>
		public void Save() {
			if (string.IsNullOrEmpty(Section))
				return;
			DecoupledStorage storage = LoaderEngine.GetPlugInUserDataStorage();
			try {
				if (_LoadTypeValid)
					storage.WriteString(Section, KEY_LoadType, _LoadType.ToString());
				if (_LoadAbilityValid) {
					storage.WriteString(Section, KEY_LoadAbility, _LoadAbility.ToString());
					storage.WriteString(Section, KEY_LoadAbilityAfterRestart, _LoadAbilityAfterRestart.ToString());
				}
			}
			finally {
				LoaderEngine.ReleasePlugInUserDataStorage();
			}
		}
		public PlugInLoadType LoadType {
			get { return _LoadType; }
			set {
				_LoadType = value;
				_LoadTypeValid = true;
			}
		}
		public LoadAbilityType LoadAbility {
			get { return _LoadAbility; }
			set {
				_LoadAbility = value;
				_LoadAbilityValid = true;
			}
		}
		public LoadAbilityType LoadAbilityAfterRestart {
			get { return _LoadAbilityAfterRestart; }
			set {
				_LoadAbilityAfterRestart = value;
				_LoadAbilityValid = true;
			}
		}
		public bool LoadTypeValid { get { return _LoadTypeValid; } }
		public bool LoadAbilityValid { get { return _LoadAbilityValid; } }
	}
}
