/*
 * Keeps one process-wide slot per parser-side service and gives callers a uniform way to fill,
 * clear, test and read each slot. A host fills a slot through its Register method, which rejects
 * null, and clears it through the matching Unregister method. Most Has properties first ask a
 * registered loader service to demand an empty slot's item, then report whether the slot is
 * filled. The typed accessor properties go through Validate methods that throw when that check
 * fails, while the language helpers test HasLanguageService and fall back to neutral values
 * instead.
 */
using System;
using System.ComponentModel;
using DevExpress.ZenmeRix.Common;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Static-only registry: every member is static and the private constructor blocks instances,
	/// so every caller in the process shares the same set of registered services.
	/// </summary>
	public sealed class ParserServices
	{
		/// <summary>
		/// Runs once, before the first access to any member of this class, so any use of
		/// ParserServices also installs the shared StructuralParserServices instance in its holder.
		/// </summary>
		static ParserServices()
		{
			StructuralParserServices _Services = new StructuralParserServices();
			// The logger is attached before the instance is published on the next line, so no
			// reader of the holder sees it without a logger.
			_Services.SetLogger(new ZenmeRixMessageLogger());
			// Publishing through the holder lets other code reach this StructuralParserServices
			// instance without touching ParserServices itself.
			StructuralParserServicesHolder.StructuralParserServices = _Services;
		}
		/// <summary>
		/// Private and empty so that the class can't be instantiated; all state lives in static
		/// fields.
		/// </summary>
		private ParserServices()
		{ }
		/// <summary>
		/// Each Validate method is called by its accessor property before the field is returned. It
		/// goes through the Has property, so an empty slot can still be filled by a loader demand
		/// before the check fails and InvalidOperationException is thrown.
		/// </summary>
		static void ValidateLanguageService()
		{
			if (!HasLanguageService)
				throw new System.InvalidOperationException("ParserServices.LanguageService: LanguageService must be registered before calling.");
		}
		static void ValidateSourceModelService()
		{
			if (!HasSourceModelService)
				throw new System.InvalidOperationException("ParserServices.SourceModelService: SourceModelService must be registered before calling.");
		}
		static void ValidateSolutionService()
		{
			if (!HasSolutionService)
				throw new System.InvalidOperationException("ParserServices.SolutionService: SolutionService must be registered before calling.");
		}
		static void ValidateCodeModelService()
		{
			if (!HasCodeModelService)
				throw new System.InvalidOperationException("ParserServices.CodeModelService: CodeModelService must be registered before calling.");
		}
		static void ValidateProfilingService()
		{
			if (!HasProfilingService)
				throw new System.InvalidOperationException("ParserServices.ProfilingService: ProfilingService must be registered before calling.");
		}
		static void ValidateRefactoringService()
		{
			if (!HasRefactoringService)
				throw new System.InvalidOperationException("ParserServices.RefactoringService: RefactoringService must be registered before calling.");
		}
		static void ValidateStringService()
		{
			if (!HasStringService)
				throw new System.InvalidOperationException("ParserServices.StringService: StringService must be registered before calling.");
		}
		static void ValidateXmlDocParser()
		{
			if (!HasXmlDocParser)
				throw new System.InvalidOperationException("ParserServices.XmlDocParser: XmlDocParser must be registered before calling.");
		}
		static void ValidateExpressionSimplifier()
		{
			if (!HasExpressionSimplifier)
				throw new System.InvalidOperationException("ParserServices.ExpressionSimplifier: ExpressionSimplifier must be registered before calling.");
		}
		static void ValidateSourceTreeResolver()
		{
			if (!HasSourceTreeResolver)
				throw new System.InvalidOperationException("ParserServices.SourceTreeResolver: SourceTreeResolver must be registered before calling.");
		}
		static void ValidateDocumentServices()
		{
			if (!HasDocumentServices)
				throw new System.InvalidOperationException("ParserServices.DocumentServices: DocumentServices must be registered before calling.");
		}
		static void ValidateSynchronizationService()
		{
			if (!HasSynchronizationService)
				throw new System.InvalidOperationException("ParserServices.Synchronization: DocumentServices must be registered before calling.");
		}
		static void ValidateContentService()
		{
			if (!HasContentService)
				throw new System.InvalidOperationException("ParserServices.ContentService: ContentService must be registered before calling.");
		}
		static void ValidateCodeStyleService()
		{
			if (!HasCodeStyleService)
				throw new System.InvalidOperationException("ParserServices.CodeStyleService: CodeStyleService must be registered before calling.");
		}
		static void ValidateIssueService()
		{
			if (!HasIssueService)
				throw new System.InvalidOperationException("ParserServices.IssueService: IssueService must be registered before calling.");
		}
		static void ValidateVSSettingsService()
		{
			if (!HasVSSettingsService)
				throw new System.InvalidOperationException("ParserServices.VSSettingsService: VSSettingsService must be registered before calling.");
		}
		static void ValidateGraphicsService()
		{
			if (!HasGraphicsService)
				throw new System.InvalidOperationException("ParserServices.GraphicsService: GraphicsService must be registered before calling.");
		}
		static void ValidateSearcherService()
		{
			if (!HasSearcherService)
				throw new System.InvalidOperationException("ParserServices.SearchService: SearchService must be registered before calling.");
		}
		static void ValidateDecompilerService()
		{
			if (!HasDecompilerService)
				throw new System.InvalidOperationException("ParserServices.DecompilerService: DecompilerService must be registered before calling.");
		}
		static void ValidateNamespaceImportService()
		{
			if (!HasNamespaceImportService)
				throw new System.InvalidOperationException("ParserServices.NamespaceImportService: NamespaceImportService must be registered before calling.");
		}
		/// <summary>
		/// Plain null test with no demand step, unlike most Has properties; the loader is what
		/// other Has properties rely on to fill empty slots, so it can't demand itself.
		/// </summary>
		static bool HasLoaderService { get { return _LoaderService != null; } }
		/// <summary>
		/// Register methods only store the reference; a second call simply replaces the earlier
		/// service, and null throws ArgumentNullException before the field is touched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterLanguageService(ILanguageService service)
		{
			if (service == null) 
				throw new System.ArgumentNullException("service");

			_LanguageService = service;
		}
		/// <summary>
		/// Clearing the slot makes HasLanguageService false again unless a later loader demand
		/// registers a new service, and the LanguageService accessor then throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterLanguageService() { _LanguageService = null; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterSourceModelService(ISourceModelService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_SourceModelService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterSourceModelService() { _SourceModelService = null; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterSolutionService(ISolutionService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_SolutionService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterSolutionService() { _SolutionService = null; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterCodeModelService(ICodeModelService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_CodeModelService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterCodeModelService() { _CodeModelService = null; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterProfilingService(IProfilingService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_ProfilingService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterProfilingService() { _ProfilingService = null; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterRefactoringService(IRefactoringService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_RefactoringService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterRefactoringService() { _RefactoringService = null; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterStringService(IStringService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_StringService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterStringService() { _StringService = null; }
		/// <summary>
		/// Besides storing the parser, this tells a registered loader that the XmlDocParser item
		/// exists. That only happens when RegisterLoaderService ran earlier; registering the parser
		/// first skips the loader notice.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterXmlDocParser(IXmlDocParser parser)
		{
			if (parser == null) throw new System.ArgumentNullException("parser");
			// Demand type Auto matches the demand type used later in HasXmlDocParser for the same
			// item key.
			if (HasLoaderService) _LoaderService.RegisterDemandableItem(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.XmlDocParser);
			_XmlDocParser = parser;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterXmlDocParser() { _XmlDocParser = null; }
		/// <summary>
		/// Follows the same pattern as RegisterXmlDocParser: null is rejected first, then the
		/// loader, if present, is told about the ExpressionSimplifier item, then the field is
		/// stored.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterExpressionSimplifier(IExpressionSimplifier simplifier)
		{
			if (simplifier == null) throw new System.ArgumentNullException("simplifier");
			if (HasLoaderService) _LoaderService.RegisterDemandableItem(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.ExpressionSimplifier);
			_ExpressionSimplifier = simplifier;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterExpressionSimplifier() { _ExpressionSimplifier = null; }
		/// <summary>
		/// Same order as the other two loader-aware Register methods: null check, optional
		/// RegisterDemandableItem for SourceTreeResolver, then store the field.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterSourceTreeResolver(ISourceTreeResolver resolver)
		{
			if (resolver == null) throw new System.ArgumentNullException("resolver");
			if (HasLoaderService) _LoaderService.RegisterDemandableItem(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.SourceTreeResolver);
			_SourceTreeResolver = resolver;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterSourceTreeResolver() { _SourceTreeResolver = null; }
		/// <summary>
		/// The loader enables lazy filling: while it is set, empty slots read through most Has
		/// properties trigger a Demand call on it. Unregistering it stops those demands but leaves
		/// already filled slots as they are.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterLoaderService(ILoaderService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_LoaderService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterLoaderService() { _LoaderService = null; }
		/// <summary>
		/// Document services are only filled through this method; HasDocumentServices never asks
		/// the loader for them.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterDocumentServices(IDocumentServices services)
		{
			if (services == null) throw new System.ArgumentNullException("services");
			_DocumentServices = services;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterDocumentServices() { _DocumentServices = null; }
		/// <summary>
		/// Unlike the other Register methods this one and its Unregister partner carry no
		/// EditorBrowsable attribute, so they stay visible in editor completion lists.
		/// </summary>
		public static void RegisterSynchronizationService(ISynchronizationService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_Synchronization = service;
		}
		public static void UnregisterSynchronizationService() { _Synchronization = null; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterContentService(IContentService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_ContentService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterContentService() { _ContentService = null; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterCodeStyleService(DevExpress.ZenmeRix.CodeStyle.ICodeStyleServices service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_CodeStyleServices = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterCodeStyleService() { _CodeStyleServices = null; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterIssueService(IIssueService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_IssueService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterIssueService() { _IssueService = null; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterVSSettingsService(IVSSettingsService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_VSSettingsService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterVSSettingsService() { _VSSettingsService = null; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterGraphicsService(IGraphicsService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_GraphicsService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterGraphicstService() { _GraphicsService = null; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterSearcherService(ISearcherService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_SearcherService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterSearcherService() { _SearcherService = null; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterDecompilerService(IDecompilerService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_DecompilerService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterDecompilerService() { _DecompilerService = null; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RegisterNamespaceImportService(INamespaceImportService service)
		{
			if (service == null) throw new System.ArgumentNullException("service");
			_NamespaceImportService = service;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void UnregisterNamespaceImportService() { _NamespaceImportService = null; }

		/// <summary>
		/// Maps a Visual Studio version to the parser version of the same name, e.g.
		/// VisualStudioVersion.Dev12 gives ParserVersion.Dev12.
		/// </summary>
		public static ParserVersion GetParserVersion(VisualStudioVersion vsVersion)
		{
			switch (vsVersion)
			{
				case VisualStudioVersion.Dev10:
					return ParserVersion.Dev10;
				case VisualStudioVersion.Dev11:
					return ParserVersion.Dev11;
				case VisualStudioVersion.Dev12:
					return ParserVersion.Dev12;
				case VisualStudioVersion.Dev14:
					return ParserVersion.Dev14;
				case VisualStudioVersion.Dev15:
					return ParserVersion.Dev15;
				case VisualStudioVersion.Dev16:
					return ParserVersion.Dev16;
				case VisualStudioVersion.Dev17:
					return ParserVersion.Dev17;
				case VisualStudioVersion.Dev18:
					return ParserVersion.Dev18;
				// Any value not listed above falls back to Dev14 rather than throwing.
				default:
					return ParserVersion.Dev14;
			}
		}
		/// <summary>
		/// Returns false for a null reference or when no language service can be obtained;
		/// otherwise asks the language service, scoped to the reference's language when one is
		/// known.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsBuiltInType(IReferenceExpression reference)
		{
			if (reference == null)
				return false;

			if (!HasLanguageService)
				return false;

			// HasLanguageService was already checked, and the LanguageService accessor repeats
			// that check on each read, so it throws only if the slot was cleared in between.
			string id = LanguageService.GetLanguageID(reference);
			// A null or empty language ID means the element's language is unknown, so the
			// language-neutral overload is used; otherwise the ID-specific overload is used. The
			// same choice is made by every helper below that takes a reference or element.
			if (string.IsNullOrEmpty(id))
				return LanguageService.IsBuiltInType(reference.Name);
			else
				return LanguageService.IsBuiltInType(reference.Name, id);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsKeyword(IReferenceExpression reference)
		{
			if (reference == null)
				return false;

			if (!HasLanguageService)
				return false;

			string id = LanguageService.GetLanguageID(reference);
			if (string.IsNullOrEmpty(id))
				return LanguageService.IsKeyword(reference.Name);
			else
				return LanguageService.IsKeyword(reference.Name, id);
		}
		/// <summary>
		/// Unlike IsKeyword or IsBuiltInType this passes the element straight to the language
		/// service, so the null handling for element is up to that service.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsInVisualBasic(IElement element)
		{
			if (!HasLanguageService)
				return false;

			return LanguageService.IsInVisualBasic(element);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsInJavaScript(IElement element)
		{
			if (!HasLanguageService)
				return false;

			return LanguageService.IsJavaScriptLanguage(LanguageService.GetLanguageID(element));
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsInCPlusPlus(IElement element)
		{
			if (!HasLanguageService)
				return false;

			return LanguageService.IsInCPlusPlus(element);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsInCSharp(IElement element)
		{
			if (!HasLanguageService)
				return false;

			return LanguageService.IsInCSharp(element);
		}
		/// <summary>
		/// Returns false when no language service is available, so callers treat an unknown
		/// language as case-insensitive.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsCaseSensitiveLanguage(IElement element)
		{
			if (!HasLanguageService)
				return false;

			string languageID = LanguageService.GetLanguageID(element);
			return LanguageService.IsCaseSensitiveLanguage(languageID);
		}
		/// <summary>
		/// Both the null-or-empty name and the missing language service give string.Empty, so an
		/// empty result can't tell these cases apart from a service that returned empty.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GetFullTypeName(string simpleName)
		{
			if (string.IsNullOrEmpty(simpleName))
				return string.Empty;

			if (!HasLanguageService)
				return string.Empty;

			return LanguageService.GetFullTypeName(simpleName);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GetFullTypeName(string simpleName, string languageID)
		{
			if (string.IsNullOrEmpty(simpleName))
				return string.Empty;

			if (!HasLanguageService)
				return string.Empty;

			return LanguageService.GetFullTypeName(simpleName, languageID);
		}
		/// <summary>
		/// Same lookup as the string overloads but takes the name from the reference; a null
		/// reference or missing language service gives string.Empty.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GetFullTypeName(IReferenceExpression reference)
		{
			if (reference == null)
				return string.Empty;

			if (!HasLanguageService)
				return string.Empty;

			string id = LanguageService.GetLanguageID(reference);
			if (string.IsNullOrEmpty(id))
				return LanguageService.GetFullTypeName(reference.Name);
			else
				return LanguageService.GetFullTypeName(reference.Name, id);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GetSimpleTypeName(IReferenceExpression reference)
		{
			if (reference == null)
				return string.Empty;

			if (!HasLanguageService)
				return string.Empty;

			string id = LanguageService.GetLanguageID(reference);
			if (string.IsNullOrEmpty(id))
				return LanguageService.GetSimpleTypeName(reference.Name);
			else
				return LanguageService.GetSimpleTypeName(reference.Name, id);
		}
		/// <summary>
		/// Without a language ID the service's default mapping is used; an empty or null fullName
		/// returns string.Empty without calling the service.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GetSimpleTypeName(string fullName)
		{
			if (string.IsNullOrEmpty(fullName))
				return string.Empty;

			if (!HasLanguageService)
				return string.Empty;

			return LanguageService.GetSimpleTypeName(fullName);
		}
		/// <summary>
		/// Defaults skipLanguageMapping to false, so GetSimpleTypeName(name, id) behaves as
		/// GetSimpleTypeName(name, id, false).
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GetSimpleTypeName(string fullName, string languageID)
		{
			return GetSimpleTypeName(fullName, languageID, false);			
		}
		/// <summary>
		/// skipLanguageMapping is passed through unchanged to the language service; the empty-name
		/// and missing-service checks run first and both return string.Empty.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GetSimpleTypeName(string fullName, string languageID, bool skipLanguageMapping)
		{
			if (string.IsNullOrEmpty(fullName))
				return string.Empty;

			if (!HasLanguageService)
				return string.Empty;

			return LanguageService.GetSimpleTypeName(fullName, languageID, skipLanguageMapping);
		}
		/// <summary>
		/// An empty or null typeName is never a built-in type here, whatever the language service
		/// would say.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsBuiltInType(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
				return false;

			if (!HasLanguageService)
				return false;

			return LanguageService.IsBuiltInType(typeName);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsBuiltInType(string typeName, string languageID)
		{
			if (string.IsNullOrEmpty(typeName))
				return false;

			if (!HasLanguageService)
				return false;

			return LanguageService.IsBuiltInType(typeName, languageID);
		}
		/// <summary>
		/// Turns an element back into source text through the language service. Null gives
		/// string.Empty; with no language service the element's Name is returned instead of
		/// generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GenerateElement(LanguageElement element)
		{
			if (element == null)
				return string.Empty;

			// This fallback means callers still get readable text, e.g. just the member's name,
			// when no language is registered.
			if (!HasLanguageService)
				return element.Name;

			return LanguageService.GenerateElement(element);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GenerateElement(LanguageElement element, int precedingWhiteSpaceCount)
		{
			if (element == null)
				return string.Empty;

			if (!HasLanguageService)
				return element.Name;

			return LanguageService.GenerateElement(element, precedingWhiteSpaceCount);
		}
		/// <summary>
		/// Forwards with a preceding whitespace count of 0, so it matches the three-argument
		/// overload with no indentation.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GenerateElement(LanguageElement element, string languageID)
		{
			return GenerateElement(element, languageID, 0);
		}
		/// <summary>
		/// Null check and missing-service fallback match the other GenerateElement overloads; the
		/// language ID and whitespace count are passed to the service unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GenerateElement(LanguageElement element, string languageID, int precedingWhiteSpaceCount)
		{
			if (element == null)
				return string.Empty;

			if (!HasLanguageService)
				return element.Name;

			return LanguageService.GenerateElement(element, languageID, precedingWhiteSpaceCount);
		}
		/// <summary>
		/// Returns string.Empty when no language service is available; otherwise the operator name
		/// comes from the service, using start only to find the language ID.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GetOverloadableOperatorName(IElement start, OperatorType op, int count)
		{
			if (!HasLanguageService)
				return string.Empty;

			string id = LanguageService.GetLanguageID(start);
			if (string.IsNullOrEmpty(id))
				return LanguageService.GetOverloadableOperatorName(op, count);
			else
				return LanguageService.GetOverloadableOperatorName(op, count, id);
	
		}
		/// <summary>
		/// start is used only to pick the language; with no language service out parameters are
		/// reported as unsupported.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool SupportsOutParameters(IElement start)
		{
			if (!HasLanguageService)
				return false;

			string id = LanguageService.GetLanguageID(start);
			if (string.IsNullOrEmpty(id))
				return LanguageService.SupportsOutParameters();
			else
				return LanguageService.SupportsOutParameters(id);
		}
		/// <summary>
		/// Same shape as SupportsOutParameters: false without a language service, then the ID-less
		/// or ID-specific query depending on start's language ID.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool SupportsPrototypesAndImplementations(IElement start)
		{
			if (!HasLanguageService)
				return false;

			string id = LanguageService.GetLanguageID(start);
			if (string.IsNullOrEmpty(id))
				return LanguageService.SupportsPrototypesAndImplementations();
			else
				return LanguageService.SupportsPrototypesAndImplementations(id);
		}
		/// <summary>
		/// Same shape as SupportsOutParameters: false without a language service, otherwise the
		/// query is made for start's language when its ID is known.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool CheckBaseMemberVirtualModifier(IElement start)
		{
			if (!HasLanguageService)
				return false;

			string id = LanguageService.GetLanguageID(start);
			if (string.IsNullOrEmpty(id))
				return LanguageService.CheckBaseMemberVirtualModifier();
			else
				return LanguageService.CheckBaseMemberVirtualModifier(id);
		}
		/// <summary>
		/// Without a language service the result is simply firstType, so e.g. combining Int32 with
		/// Double reports Int32; with a service the language's own rule picks the result type.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static PrimitiveType GetBinaryOperatorType(IElement start, PrimitiveType firstType, PrimitiveType secondType)
		{
			if (!HasLanguageService)
				return firstType;

			string id = LanguageService.GetLanguageID(start);
			if (string.IsNullOrEmpty(id))
				return LanguageService.GetBinaryOperatorType(firstType, secondType);
			else
				return LanguageService.GetBinaryOperatorType(firstType, secondType, id);
		}
		/// <summary>
		/// For a known language ID the ID-specific overload is called with an extra true argument
		/// that the ID-less overload doesn't take.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool SupportsParenslessCalls(IElement start)
		{
			if (!HasLanguageService)
				return false;

			string id = LanguageService.GetLanguageID(start);
			if (string.IsNullOrEmpty(id))
				return LanguageService.SupportsParenslessCalls();
			else
				return LanguageService.SupportsParenslessCalls(id, true); ;
		}
		/// <summary>
		/// Follows SupportsParenslessCalls: false without a language service, the ID-less overload
		/// for an unknown language, and the ID overload with an extra true for a known one.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool SupportsRootMembers(IElement start)
		{
			if (!HasLanguageService)
				return false;

			string id = LanguageService.GetLanguageID(start);
			if (string.IsNullOrEmpty(id))
				return LanguageService.SupportsRootMembers();
			else
				return LanguageService.SupportsRootMembers(id, true); 
		}
		/// <summary>
		/// Returns null when no language service is available, so callers must handle a missing
		/// builder. For an unknown language ID the active element builder is used instead of a
		/// language-specific one.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ElementBuilder GetElementBuilder(IElement start)
		{
			if (!HasLanguageService)
				return null;

			string id = LanguageService.GetLanguageID(start);
			if (string.IsNullOrEmpty(id))
				return LanguageService.GetActiveElementBuilder();
			else
				return LanguageService.GetElementBuilder(id);
		}
		/// <summary>
		/// Same shape as SupportsOutParameters, with false when no language service is available.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool SupportsImplicitPointers(IElement start)
		{
			if (!HasLanguageService)
				return false;

			string id = LanguageService.GetLanguageID(start);
			if (string.IsNullOrEmpty(id))
				return LanguageService.SupportsImplicitPointers();
			else
				return LanguageService.SupportsImplicitPointers(id);
		}
		/// <summary>
		/// Takes no element, so the answer is the language service's default rather than one scoped
		/// to a particular language.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool SupportsPartialClasses()
		{
			if (!HasLanguageService)
				return false;

			return LanguageService.SupportsPartialClasses();
		}
		/// <summary>
		/// Backing field for the language slot; written only by RegisterLanguageService and
		/// UnregisterLanguageService.
		/// </summary>
		static ILanguageService _LanguageService;
		/// <summary>
		/// Reading this can have a side effect: when the slot is empty and a loader is registered,
		/// the loader is asked to demand the language item.
		/// </summary>
		public static bool HasLanguageService 
		{ 
			get 
			{
				if (_LanguageService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.Language);

				// The field is re-read after the demand, so the result is true only if that demand
				// led to the language service being registered.
				return _LanguageService != null; 
			}
		}
		/// <summary>
		/// Each following field and Has property pair repeats the language pattern: an empty slot
		/// triggers a loader demand for its item, then the field is tested again.
		/// </summary>
		static ISourceModelService _SourceModelService;
		public static bool HasSourceModelService 
		{ 
			get 
			{
				if (_SourceModelService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.Source);

				return _SourceModelService != null; 
			}
		}
		static ISolutionService _SolutionService;
		public static bool HasSolutionService 
		{ 
			get 
			{
				if (_SolutionService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.Solution);

				return _SolutionService != null; 
			}
		}
		static ICodeModelService _CodeModelService;
		public static bool HasCodeModelService 
		{ 
			get
			{
				if (_CodeModelService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.CodeModel);

				return _CodeModelService != null;	
			}
		}
		/// <summary>
		/// Backing slot for the profiling service, filled through RegisterProfilingService and read
		/// through ProfilingService.
		/// </summary>
		static IProfilingService _ProfilingService;
		public static bool HasProfilingService
		{
			get
			{
				// The demand key here is a string literal rather than a DemandableTypes member, so
				// the loader must know the item under that exact key.
				if (_ProfilingService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, "Profiling");

				return _ProfilingService != null;
			}
		}
		static IRefactoringService _RefactoringService;
		public static bool HasRefactoringService 
		{ 
			get 
			{
				if (_RefactoringService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.Refactoring);

				return _RefactoringService != null; 
			}
		}
		static IStringService _StringService;
		public static bool HasStringService 
		{ 
			get 
			{
				if (_StringService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.Strings);

				return _StringService != null; 
			}
		}
		static IXmlDocParser _XmlDocParser;
		public static bool HasXmlDocParser 
		{ 
			get
			{
				if (_XmlDocParser == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.XmlDocParser);

				return _XmlDocParser != null;	
			}
		}
		/// <summary>
		/// The explicit null initializer has the same effect as the default value of a static
		/// reference field.
		/// </summary>
		static IExpressionSimplifier _ExpressionSimplifier = null;
		public static bool HasExpressionSimplifier 
		{ 
			get
			{
				if (_ExpressionSimplifier == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.ExpressionSimplifier);

				return _ExpressionSimplifier != null;	
			}
		}
		static ISourceTreeResolver _SourceTreeResolver;
		public static bool HasSourceTreeResolver
		{
			get
			{
				if (_SourceTreeResolver == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.SourceTreeResolver);

				return _SourceTreeResolver != null;
			}
		}
		/// <summary>
		/// Only RegisterLoaderService and UnregisterLoaderService write this field; every Has
		/// property that demands and the three loader-aware Register methods read it through
		/// HasLoaderService.
		/// </summary>
		static ILoaderService _LoaderService;
		static IDocumentServices _DocumentServices;
		/// <summary>
		/// Plain null test with no loader demand, so document services are only available after an
		/// explicit RegisterDocumentServices call.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool HasDocumentServices { get { return _DocumentServices != null; } }
		/// <summary>
		/// Filled only through RegisterSynchronizationService; its Has property, like
		/// HasDocumentServices, never asks the loader.
		/// </summary>
		static ISynchronizationService _Synchronization;
		public static bool HasSynchronizationService { get { return _Synchronization != null; } }
		static IContentService _ContentService;
		public static bool HasContentService 
		{ 
			get
			{
				if (_ContentService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.Content);

				return _ContentService != null;	
			}
		}
		static DevExpress.ZenmeRix.CodeStyle.ICodeStyleServices _CodeStyleServices;
		public static bool HasCodeStyleService 
		{ 
			get
			{
				if (_CodeStyleServices == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.CodeStyle);

				return _CodeStyleServices != null;	
			}
		}
		static IIssueService _IssueService;
		public static bool HasIssueService
		{
			get
			{
				if (_IssueService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.CodeIssue);

				return _IssueService != null;
			}
		}
		static IVSSettingsService _VSSettingsService;
		public static bool HasVSSettingsService
		{
			get
			{
				if (_VSSettingsService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.VSSettings);

				return _VSSettingsService != null;
			}
		}
		static IGraphicsService _GraphicsService;
		public static bool HasGraphicsService
		{
			get
			{
				if (_GraphicsService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.Graphics);

				return _GraphicsService != null;
			}
		}
		static ISearcherService _SearcherService;
		public static bool HasSearcherService 
		{
			get
			{
				if (_SearcherService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.Searcher);

				return _SearcherService != null;
			}
		}
		static IDecompilerService _DecompilerService;
		public static bool HasDecompilerService 
		{
			get
			{
				if (_DecompilerService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.Decompiler);

				return _DecompilerService != null;
			}
		}
		static INamespaceImportService _NamespaceImportService;
		public static bool HasNamespaceImportService
		{
			get
			{
				if (_NamespaceImportService == null)
					if (HasLoaderService) _LoaderService.Demand(DevExpress.CodeRush.Common.DemandType.Auto, DemandableTypes.NamespaceImport);

				return _NamespaceImportService != null;
			}
		}

		/// <summary>
		/// Each accessor validates first, so it either returns a non-null service or throws
		/// InvalidOperationException; callers that can live without the service should test the Has
		/// property instead.
		/// </summary>
		public static ILanguageService LanguageService
		{
			// Validation runs on every read, so caching the result in a caller avoids the repeated
			// check and any loader demand.
			get { ValidateLanguageService(); return _LanguageService; }
		}
		public static ISourceModelService SourceModelService
		{
			get { ValidateSourceModelService(); return _SourceModelService; }
		}
		public static ISolutionService SolutionService
		{
			get { ValidateSolutionService(); return _SolutionService; }
		}
		public static ICodeModelService CodeModelService
		{
			get { ValidateCodeModelService(); return _CodeModelService; }
		}
		public static IRefactoringService RefactoringService
		{
			get { ValidateRefactoringService(); return _RefactoringService; }
		}
		public static IProfilingService ProfilingService
		{
			get { ValidateProfilingService(); return _ProfilingService; }
		}
		public static IStringService StringService
		{
			get { ValidateStringService(); return _StringService; }
		}
		public static IXmlDocParser XmlDocParser
		{
			get { ValidateXmlDocParser(); return _XmlDocParser; }
		}
		public static IExpressionSimplifier ExpressionSimplifier
		{
			get { ValidateExpressionSimplifier(); return _ExpressionSimplifier; }
		}
		public static ISourceTreeResolver SourceTreeResolver
		{
			get { ValidateSourceTreeResolver(); return _SourceTreeResolver; }
		}
		/// <summary>
		/// Hidden from editor browsing like its Register and Unregister methods, unlike the other
		/// accessor properties here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IDocumentServices DocumentServices
		{
			get { ValidateDocumentServices(); return _DocumentServices; }
		}
		public static ISynchronizationService Synchronization
		{
			get { ValidateSynchronizationService(); return _Synchronization; }
		}
		public static IContentService ContentService
		{
			get { ValidateContentService(); return _ContentService; }
		}
		public static DevExpress.ZenmeRix.CodeStyle.ICodeStyleServices CodeStyleService
		{
			get { ValidateCodeStyleService(); return _CodeStyleServices; }
		}
		public static IIssueService IssueService
		{
			get { ValidateIssueService(); return _IssueService; }
		}
		public static IVSSettingsService VSSettingsService
		{
			get { ValidateVSSettingsService(); return _VSSettingsService; }
		}
		public static IGraphicsService GraphicsService
		{
			get { ValidateGraphicsService(); return _GraphicsService; }
		}
		public static ISearcherService SearcherService
		{
			get { ValidateSearcherService(); return _SearcherService; }
		}
		public static IDecompilerService DecompilerService
		{
			get { ValidateDecompilerService(); return _DecompilerService; }
		}
		public static INamespaceImportService NamespaceImportService
		{
			get { ValidateNamespaceImportService(); return _NamespaceImportService; }
		}
		/// <summary>
		/// Logger handed to StructuralParserServices in the static constructor; each ILogger method
		/// forwards to the matching static method of the parser log, so parser diagnostics land in
		/// that log.
		/// </summary>
		private class ZenmeRixMessageLogger : DevExpress.CodeRush.StructuralParser.Diagnostics.ILogger
		{
			public void Send(string message) { DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Parser.Log>.Send(message); }
			public void SendError(string message) { DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Parser.Log>.SendError(message); }
			public void SendErrorWithStackTrace(string message) { DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Parser.Log>.SendErrorWithStackTrace(message); }
			public void SendWarning(string message) { DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Parser.Log>.SendWarning(message); }
			/// <summary>
			/// Both SendException overloads pass the exception through, the second also passing a
			/// message with it.
			/// </summary>
			public void SendException(System.Exception value) { DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Parser.Log>.SendException(value); }
			public void SendException(string message, System.Exception value) { DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Parser.Log>.SendException(message, value); }
		}



	}
}
