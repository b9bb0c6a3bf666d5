/*
 * Holds four boolean settings for the next-reference feature, each defaulting to true, and moves
 * them to and from a DecoupledStorage under the "Options" section. LoadFrom starts from the
 * defaults and then overwrites them with stored values, and a key missing from storage keeps its
 * default. Save clears the storage and then writes all four keys. Load and Save silently ignore a
 * null storage, while the private Read and Write throw on it.
 */
namespace CR_NextReference {
	using System;
	using DevExpress.CodeRush.Core;

	public class NextReferenceOptions {
		/// <summary>
		/// These section and key names identify the stored values, so renaming one leaves
		/// previously saved values unread and the default is used instead.
		/// </summary>
		private const string SECTION_Options = "Options";
		private const string KEY_CheckStartOfFieldDeclarations = "CheckStartOfFieldDeclarations";
		private const string KEY_VisualizeReferenceSearch = "VisualizeReferenceSearch";
		private const string KEY_NavigateIntoDesignerCode = "NavigateIntoDesignerCode";
		private const string KEY_DropMarkerBeforeJump = "DropMarkerBeforeJump";
		private const bool DEFAULT_CheckStartOfFieldDeclarations = true;
		private const bool DEFAULT_VisualizeReferenceSearch = true;
		private const bool DEFAULT_NavigateIntoDesignerCode = true;
		private const bool DEFAULT_DropMarkerBeforeJump = true;

		private bool _CheckStartOfFieldDeclarations;
		private bool _VisualizeReferenceSearch;
		private bool _NavigateIntoDesignerCode;
		private bool _DropMarkerBeforeJump;


		public NextReferenceOptions() {
			_CheckStartOfFieldDeclarations = DEFAULT_CheckStartOfFieldDeclarations;
			_VisualizeReferenceSearch = DEFAULT_VisualizeReferenceSearch;
			_NavigateIntoDesignerCode = DEFAULT_NavigateIntoDesignerCode;
			_DropMarkerBeforeJump = DEFAULT_DropMarkerBeforeJump;
		}


		void ValidateStorage(DecoupledStorage storage) {
			if (storage == null)
				throw new ArgumentNullException("storage");
		}
		void Read(DecoupledStorage storage) {
			ValidateStorage(storage);
			// Each read passes the matching default, which is returned when the key is absent.
			_CheckStartOfFieldDeclarations = storage.ReadBoolean(SECTION_Options, KEY_CheckStartOfFieldDeclarations, DEFAULT_CheckStartOfFieldDeclarations);
			_VisualizeReferenceSearch = storage.ReadBoolean(SECTION_Options, KEY_VisualizeReferenceSearch, DEFAULT_VisualizeReferenceSearch);
			_NavigateIntoDesignerCode = storage.ReadBoolean(SECTION_Options, KEY_NavigateIntoDesignerCode, DEFAULT_NavigateIntoDesignerCode);
			_DropMarkerBeforeJump = storage.ReadBoolean(SECTION_Options, KEY_DropMarkerBeforeJump, DEFAULT_DropMarkerBeforeJump);
		}
		void Write(DecoupledStorage storage) {
			ValidateStorage(storage);
			storage.WriteBoolean(SECTION_Options, KEY_CheckStartOfFieldDeclarations, _CheckStartOfFieldDeclarations);
			storage.WriteBoolean(SECTION_Options, KEY_VisualizeReferenceSearch, _VisualizeReferenceSearch);
			storage.WriteBoolean(SECTION_Options, KEY_NavigateIntoDesignerCode, _NavigateIntoDesignerCode);
			storage.WriteBoolean(SECTION_Options, KEY_DropMarkerBeforeJump, _DropMarkerBeforeJump);
		}
		public static NextReferenceOptions GetDefaults() {
			return new NextReferenceOptions();
		}
		public static NextReferenceOptions LoadFrom(DecoupledStorage storage) {
			NextReferenceOptions result = new NextReferenceOptions();
			result.Load(storage);
			return result;
		}
		public void Load(DecoupledStorage storage) {
			if (storage == null)
				return;
			Read(storage);
		}
		public void Save(DecoupledStorage storage) {
			if (storage == null)
				return;
			// Clearing first means the storage holds only what Write adds afterwards.
			storage.Clear();
			Write(storage);
		}

		public bool CheckStartOfFieldDeclarations {
			get { return _CheckStartOfFieldDeclarations; }
			set {
				if (_CheckStartOfFieldDeclarations == value)
					return;
				_CheckStartOfFieldDeclarations = value;
			}
		}
		public bool VisualizeReferenceSearch {
			get { return _VisualizeReferenceSearch; }
			set { _VisualizeReferenceSearch = value; }
		}
		public bool NavigateIntoDesignerCode {
			get { return _NavigateIntoDesignerCode; }
			set {
				if (_NavigateIntoDesignerCode == value)
					return;
				_NavigateIntoDesignerCode = value;
			}
		}
		public bool DropMarkerBeforeJump {
			get { return _DropMarkerBeforeJump; }
			set { _DropMarkerBeforeJump = value; }
		}
	}
}
