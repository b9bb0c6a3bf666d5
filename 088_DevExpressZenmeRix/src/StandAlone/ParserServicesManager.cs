/*
 * Sets up and tears down the global set of CodeRush parser services. Register saves the current
 * StructuralParserServices holder contents and installs a new instance. It then fills that
 * instance in order: services built through their non-public constructors, test replacements for
 * language, profiling, settings and code style, and a source tree resolver. Last, it starts the
 * parse worker thread. UnRegister stops the worker, unregisters the services and puts the saved
 * holder back. The two pair through _OldServices, and a second Register calls UnRegister first.
 */
using System;
using System.Reflection;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.CodeStyle;

namespace DevExpress.ZenmeRix.StandAlone {
	public class ParserServicesManager {		
		#region singleton
		static ParserServicesManager _Instance;
		public static ParserServicesManager Instance {
			get {
				if(_Instance == null)
					_Instance = new ParserServicesManager();
				return _Instance;
			}
		}
		protected ParserServicesManager() { }
		#endregion

		/// <summary>
		/// Looks up a non-public parameterless instance constructor and invokes it. If the type has
		/// no such constructor, GetConstructor returns null and the Invoke call throws
		/// NullReferenceException.
		/// </summary>
		public static Service CreateParserService(System.Type type) {
			return (Service)type.GetConstructor(
				BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.CreateInstance, null, new Type[] { }, new ParameterModifier[] { }).Invoke(new object[] { });
		}
		/// <summary>
		/// Writes the instance into the non-public static _Constants field of the CodeRush class by
		/// reflection. If the field is not found, nothing happens.
		/// </summary>
		protected static void RegisterConstantsService(GlobalConstants constants) {
			FieldInfo constantsField = typeof(DevExpress.CodeRush.Core.CodeRush).GetField("_Constants", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
			if(constantsField != null)
				constantsField.SetValue(null, constants);
		}
		protected static void UnRegisterConstantsService() {
			FieldInfo constantsField = typeof(DevExpress.CodeRush.Core.CodeRush).GetField("_Constants", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
			if(constantsField != null)
				constantsField.SetValue(null, null);
		}
		/// <summary>
		/// The language service receives its parsers from ParserManager before it is registered.
		/// Reading ParserManager.Instance here also triggers that class's static constructor and
		/// its XML doc parser registration.
		/// </summary>
		protected virtual void RegisterParserServices() {
			ParserServices.RegisterLoaderService(new TestLoaderService());
			ParserServices.RegisterRefactoringService((IRefactoringService)(object)CreateParserService(typeof(RefactoringServices)));
			ParserServices.RegisterStringService((IStringService)(object)CreateParserService(typeof(StringServices)));
			ParserServices.RegisterSourceModelService((ISourceModelService)(object)CreateParserService(typeof(SourceModelServices)));
			ParserServices.RegisterDocumentServices(new TestDocumentServices());
			ParserServices.RegisterCodeStyleService(new TestCodeStyleService());
			RegisterConstantsService((GlobalConstants)(object)CreateParserService(typeof(GlobalConstants)));
			ILanguageService langService = (ILanguageService)(object)CreateParserService(typeof(LanguageServices));
			langService.RegisterParsers(ParserManager.Instance.GetParsers());
			ParserServices.RegisterLanguageService(langService);
		}
		/// <summary>
		/// Runs after RegisterParserServices, so TestLanguageService wraps the language service
		/// registered there, and the code style service is replaced with a new one.
		/// </summary>
		protected virtual void RegisterFakeServices(LanguageID languageID, VisualStudioVersion version) {
			ParserServices.UnregisterCodeModelService();
			ParserServices.RegisterLanguageService(new TestLanguageService(languageID, version, ParserServices.LanguageService));
			ParserServices.RegisterProfilingService(new TestProfilingService());
			ParserServices.RegisterVSSettingsService(new TestVSSettingsService(version));
			ParserServices.RegisterCodeStyleService(new TestCodeStyleService());
		}

		public void RegisterSourceTreeResolver() {
			// Reads ParserServices.LanguageService at call time, so inside Register the resolver
			// receives the TestLanguageService installed by RegisterFakeServices.
			ParserServices.RegisterSourceTreeResolver(
				new SourceTreeResolver(new SourceTreeResolverOptions() { SearchInAssemblies = true, CacheElementsFromAssemblies = true }, 
				ParserServices.LanguageService));
		}

		public void RegisterDecompilerService() {
			ParserServices.RegisterDecompilerService((IDecompilerService)(object)CreateParserService(typeof(DecompilerServices)));
		}
		
		protected virtual void UnRegisterServices() {
			ParserServices.UnregisterRefactoringService();
			ParserServices.UnregisterProfilingService();
			// Invokes the string service's non-public FinalizeService by reflection with the
			// default FinalizeCause before unregistering it. Any failure, including a missing
			// method, is swallowed so that the remaining services still get unregistered.
			try {
				MethodInfo method = typeof(StringServices).GetMethod("FinalizeService", BindingFlags.NonPublic | BindingFlags.Instance);
				method.Invoke(ParserServices.StringService, new object[]{default(FinalizeCause)});
			} catch {}
			ParserServices.UnregisterStringService();
			ParserServices.UnregisterLanguageService();
			ParserServices.UnregisterSourceModelService();
			ParserServices.UnregisterCodeModelService();
			ParserServices.UnregisterSourceTreeResolver();
			ParserServices.UnregisterLoaderService();
			ParserServices.UnregisterDocumentServices();
			ParserServices.UnregisterContentService();
			ParserServices.UnregisterVSSettingsService();
			ParserServices.UnregisterCodeStyleService();
			UnRegisterConstantsService();
		}
		public void Register() {
			Register(LanguageID.CSharp, VisualStudioVersion.VS2005);
		}
		public void Register(LanguageID languageID) {
			Register(languageID, VisualStudioVersion.VS2005);
		}
		/// <summary>
		/// Holds the services object that was current before Register; it is non-null only between
		/// Register and UnRegister.
		/// </summary>
		IStructuralParserServices _OldServices;
		public void Register(LanguageID languageID, VisualStudioVersion version) {
			if(_OldServices != null)
				UnRegister();
			// The previous holder contents are saved before being replaced, so every registration
			// below goes into the new object and the old one can be restored later.
			_OldServices = StructuralParserServicesHolder.StructuralParserServices;
			StructuralParserServicesHolder.StructuralParserServices = new StructuralParserServices();
			RegisterParserServices();
			RegisterFakeServices(languageID, version);
			RegisterSourceTreeResolver();
			// The worker thread starts only after all services are in place.
			ParseWorkerThread.Start();

		}
		public void UnRegister() {
			// The worker is stopped before any service is removed, the reverse of Register, which
			// starts it last.
			if(ParseWorkerThread.Instance != null)
				ParseWorkerThread.Stop();
			UnRegisterServices();
			// Without a prior Register, _OldServices is null and the holder is left unchanged,
			// although the services are still unregistered.
			if(_OldServices != null) {
				StructuralParserServicesHolder.StructuralParserServices = _OldServices;
				_OldServices = null;
			}
		}
	}
}
