/*
 * Keeps one boolean option, whether deferred propagation is used, and moves it between memory and
 * a DecoupledStorage. A new instance starts at the default through ResetDefaults, and ReadFrom
 * then overwrites that value from the "LinkedIdentifiers" section. The parameterless Load and Save
 * open a storage built from the OptLinkedIdentifiers type and dispose it after one read or write.
 * The overloads that take a storage let the options page use the one it is handed.
 */
using DevExpress.CodeRush.Core;

namespace ElmeLix {
  public class LinkedIdentifierOptions {

    private const string STR_LinkedIdentifiers = "LinkedIdentifiers";
    private const string STR_UseDeferredPropogation     = "UseDeferredPropogation";

		/// <summary>
		/// ResetDefaults uses this value, and it is also the fallback passed to ReadBoolean, so a
		/// fresh object and a read agree on the default.
		/// </summary>
		private const bool BOOL_UseDeferredPropogationDefault = true;

    private bool _UseDeferredPropogation;
		
		#region Constructor
		public LinkedIdentifierOptions() {
			ResetDefaults();
		}
		#endregion

		#region ResetDefaults()
		public void ResetDefaults() {
			_UseDeferredPropogation = BOOL_UseDeferredPropogationDefault;	
		}
		#endregion
    #region GetStorage()
    private static DecoupledStorage GetStorage() {
      DecoupledStorage storage = new DecoupledStorage(typeof(OptLinkedIdentifiers));
      return storage;
    }
    #endregion  
    #region ReadFrom(DecoupledStorage storage)
    public void ReadFrom(DecoupledStorage storage) {
      // A null storage leaves the current value as it is instead of throwing.
      if (storage == null)
        return;

      _UseDeferredPropogation    = storage.ReadBoolean (STR_LinkedIdentifiers, STR_UseDeferredPropogation, BOOL_UseDeferredPropogationDefault);
    }
    #endregion    
    #region Save()
    public void Save() {
      using (DecoupledStorage storage = GetStorage()) 
        SaveTo(storage);
    }
    #endregion    
    #region SaveTo(DecoupledStorage storage)
    public void SaveTo(DecoupledStorage storage) {
      if (storage == null)
        return;
      
      // This writes the same section and key that ReadFrom reads, so a saved value is read back
      // unchanged.
      storage.WriteBoolean(STR_LinkedIdentifiers,STR_UseDeferredPropogation,_UseDeferredPropogation);

    }
    #endregion    
    #region Load()
    public static LinkedIdentifierOptions Load() {
      using (DecoupledStorage storage = GetStorage()) 
        return Load(storage);
    }
    #endregion    
    #region Load(DecoupledStorage storage)
    public static LinkedIdentifierOptions Load(DecoupledStorage storage) {
      LinkedIdentifierOptions options = new LinkedIdentifierOptions();
      // A null storage still yields an instance, holding the default of true.
      if (storage == null)
        return options;

      options.ReadFrom(storage);
      return options;
    }
    #endregion

		public bool UseDeferredPropogation {
			get { return _UseDeferredPropogation; }
			set { _UseDeferredPropogation = value; } 
		}
  }
}
