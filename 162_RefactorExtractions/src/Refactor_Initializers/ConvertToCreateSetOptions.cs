/*
 * Keeps one boolean option, defaulting to true, which is read from and written to a
 * DecoupledStorage under section "General", key "CreateWithBlock", and reports it as true only
 * while the active CodeRush language is Basic.
 */
namespace Refactor_Initializers {
	public class ConvertToCreateSetOptions {
		const string STR_CreateWithBlock = "CreateWithBlock";

		const bool BOOL_CreateWithBlock = true;
		bool _CreateWithBlock;

		public ConvertToCreateSetOptions() {
			ResetToDefaults();
		}

		void ResetToDefaults() {
			_CreateWithBlock = BOOL_CreateWithBlock;
		}

		public static ConvertToCreateSetOptions LoadFrom(DevExpress.CodeRush.Core.DecoupledStorage storage) {
			ConvertToCreateSetOptions result = new ConvertToCreateSetOptions();

			result.Load(storage);

			return result;
		}

		public void Load(DevExpress.CodeRush.Core.DecoupledStorage storage) {
			if (storage == null)
				return;
			// A null storage leaves the current value unchanged, and a missing key yields the
			// default true.
			CreateWithBlock = storage.ReadBoolean("General", STR_CreateWithBlock, BOOL_CreateWithBlock);
		}

		public void Save(DevExpress.CodeRush.Core.DecoupledStorage storage) {
			if (storage == null)
				return;
			storage.WriteBoolean("General", STR_CreateWithBlock, _CreateWithBlock);
		}

		public static ConvertToCreateSetOptions Default {
			get { return new ConvertToCreateSetOptions(); }
		}

		public bool CreateWithBlock {
			get {
				// Any non-Basic language reads as false, but Save writes the raw field, so the
				// stored setting survives.
				if (!DevExpress.CodeRush.Core.CodeRush.Language.IsBasic)
					return false;
				return _CreateWithBlock;
			}
			set { _CreateWithBlock = value; }
		}
	}
}
