namespace DevExpress.ZenmeRix.Localization {
	using System;
	using System.Globalization;
	using System.Threading;
	using System.Reflection;
	using System.Resources;


  /// <summary>
  /// Localization
  /// </summary>
  public class Loc {
    /// <summary>
    /// Created once in the static constructor; GetString(int) throws if it is still null.
    /// </summary>
    static ResourceManager _ResManager;
    static bool _CodeRushExpressIsInstalled;

    /// <summary>
    /// The product check runs before any text is read, so every lookup for the process uses the
    /// same result.
    /// </summary>
    static Loc() {
      _CodeRushExpressIsInstalled = 
        DevExpress.CodeRush.Common.ProductManager.IsProductLoaded(DevExpress.CodeRush.Common.ProductIds.RefactorForCSharp);
      SetUICulture();
      SetResManager();
    }

    static void SetUICulture(){
      try {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        // Rebuilds the culture with user overrides turned off, so lookups follow the stock
        // settings of that language.
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture.Name, false);
      }
      catch {
        // An empty culture name gives the invariant culture, whose lookup uses the neutral
        // resources.
        Thread.CurrentThread.CurrentUICulture = new CultureInfo("", false);
      }
    }
    static void SetResManager(){
      Assembly assembly = Assembly.GetExecutingAssembly();
      // The base name must match the embedded resource path, the assembly name plus
      // ".Resources.ZenmeRix".
      _ResManager = new ResourceManager(assembly.GetName().Name + ".Resources.ZenmeRix", assembly);
    }

    /// <summary>
    /// Gets a text by its identifier if CodeRush Express is installed or another text if only RefactorHelper is installed.
    /// </summary>
    public static string GetString(int stringID, string text){
      try {
        // Without the full product, the English default is returned and the resources are never
        // read.
        if(!_CodeRushExpressIsInstalled){
          return text;
        }
        return GetString(stringID);
      }
      catch {
        return text;
      }
    }

    /// <summary>
    /// Gets a text by its identifier
    /// </summary>
    public static string GetString(int stringID){
      if(_ResManager == null)
        throw new NullReferenceException("_ResManager");

      // Resets the thread culture on every lookup, so each call uses the current interface
      // language.
      SetUICulture();
      // Resource keys are the decimal identifiers, for example 136 looks up "136".
      return _ResManager.GetString(stringID.ToString());
    }
  }
}
