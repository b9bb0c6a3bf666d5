/*
 * Expands macros written as a dollar sign up to a closing parenthesis. It hands each macro to the
 * subclass's Evaluate and splices the result back into the string. When Evaluate yields an empty
 * string for one specific macro name, the value is read from a current-user registry entry
 * instead.
 */
using System;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.VCProjectInfo {
  public abstract class VSMacrosEvaluator {
    private const string MacroStart = @"$";
    private const string MacroEnd = @")";
    /// <summary>
    /// Follows a versions key to the subkey named by its default-version value. A missing key or
    /// version name gives an empty string, while a missing or non-string install value gives null.
    /// </summary>
    private string GetQtLibraryPath() {
      RegistryKey rootKey = Registry.CurrentUser;
      if(rootKey == null)
        return string.Empty;
      RegistryKey key = rootKey.OpenSubKey(@"Software\TrollTech\Versions");
      if(key == null)
        return string.Empty;
      string version = key.GetValue(@"DefaultQtVersion") as string;
      if(version == null)
        return string.Empty;
      RegistryKey versionKey = key.OpenSubKey(version);
      if(versionKey == null)
        return string.Empty;
      return versionKey.GetValue(@"InstallDir") as string;
    }
    private bool MacroIsQtLibraryPath(string macro) {
      return string.Compare(macro, @"$(QTDIR)", true)==0;
    }
    private bool MacroIsCppLibraryPath(string macro) {
      if(macro == null)
        return false;
      return MacroIsQtLibraryPath(macro);
    }
    private string GetCppLibraryPath(string macro) {
      if(macro == null)
        return string.Empty;
      if(MacroIsQtLibraryPath(macro))
        return GetQtLibraryPath();
      return string.Empty;
    }
    public abstract string Evaluate(string s);
    public virtual string EvaluateAll(string s) {
      if(s == null || s.Length == 0)
        return s;
      // Rescans from the start after each splice, so a substituted value that contains a dollar
      // sign is expanded too. The loop stops when no dollar sign remains, when no parenthesis
      // follows it, or when a macro comes back unchanged. For example, $(A)\bin with Evaluate
      // returning C:\x becomes C:\x\bin.
      for(int i = s.IndexOf(MacroStart); i >= 0; i = s.IndexOf(MacroStart)) {
        int j = s.IndexOf(MacroEnd, i);
        if(j < 0)
          break;
        string start = s.Substring(0, i);
        string macro = s.Substring(i, j - i + 1);
        string end = s.Substring(j + 1);
        string value = Evaluate(macro);
        if(value==macro)
          break;
        if(value == string.Empty && MacroIsCppLibraryPath(macro))
          value = GetCppLibraryPath(macro);
        s = start + value + end;
      }
      return s;
    }
  }
}
