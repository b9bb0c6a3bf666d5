/*
 * Holds one shared instance each for the C#, Visual Basic and JavaScript engines and finds one by
 * matching a name string. Both lookups compare with case-sensitive string equality in the order
 * C#, Visual Basic, JavaScript. A null or unknown string returns
 * DefaultDebuggerEngineInfo.Instance, so callers never receive null.
 */
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.VisualStudio.Debugger.VsDebuggerEngines;

namespace DevExpress.CodeRush.VisualStudio.Debugger {
	static class KnownVsDebuggerEngines {
		public static readonly IDebuggerEngineInfo CSharp = new CSharpDebugger();
		public static readonly IDebuggerEngineInfo VisualBasic = new VBDebugger();
		public static readonly IDebuggerEngineInfo JavaScript = new JavaScriptDebugger();
		public static IDebuggerEngineInfo GetByLanguage(string language) {
			if(language == DevExpress.CodeRush.VisualStudio.Debugger.KnownVsDebuggerEngines.CSharp.Language)
				return CSharp;
			if(language == VisualBasic.Language)
				return VisualBasic;
			if(language == JavaScript.Language)
				return JavaScript;
			return DevExpress.CodeRush.Platform.Debugger.DefaultDebuggerEngineInfo.Instance;
		}
		public static IDebuggerEngineInfo GetByDebuggerLanguage(string language) {
			if(language == CSharp.DebuggerLanguage)
				return CSharp;
			if(language == VisualBasic.DebuggerLanguage)
				return VisualBasic;
			if(language == JavaScript.DebuggerLanguage)
				return JavaScript;
			return DevExpress.CodeRush.Platform.Debugger.DefaultDebuggerEngineInfo.Instance;
		}
	}
}
