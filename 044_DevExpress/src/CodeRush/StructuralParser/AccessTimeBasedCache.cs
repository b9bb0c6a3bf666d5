/*
 * Declares two contracts. The first is for objects that record an access time as a long, say
 * whether a given data object can be released at a given time, and release it. The second finds
 * EnvDTE code elements, namespaces and file code models by project, name, full name, source range
 * or document.
 */
namespace DevExpress.CodeRush.StructuralParser {
	public interface IAccessTimeInfoCollector {
		void UpdateAccessInfo(long time);
		bool CanReleaseData(long time, object data);
		void ReleaseUnusedData(object data);
	}
	public interface ICodeModelService {
		EnvDTE.CodeElements GetMembers(EnvDTE.CodeElement aCodeElement);
		EnvDTE.CodeElement FindElement(EnvDTE.CodeElements elements, string name);
		EnvDTE.CodeNamespace FindNamespace(EnvDTE.CodeElements elements, string name);
		EnvDTE.CodeModel GetProjectCodeModel(ProjectElement projectElement);
		EnvDTE.CodeElements GetCodeElements(ProjectElement element);
		EnvDTE.CodeElement GetCodeElementByFullName(ProjectElement projectElement, string fullName);
		EnvDTE.CodeElement GetCodeElementByFullName(EnvDTE.CodeElements elements, string fullName);
		EnvDTE.CodeElement GetCodeElementByFullName(EnvDTE.CodeElement element, string fullName);
		/// <summary>
		/// Range lookups return an untyped ArrayList, so callers must cast each entry themselves.
		/// </summary>
		System.Collections.ArrayList GetCodeElementsInRange(EnvDTE.CodeElements elements, SourceRange range);
		System.Collections.ArrayList GetCodeElementsInRange(EnvDTE.FileCodeModel codeModel, SourceRange range);
		EnvDTE.FileCodeModel GetFileCodeModel(EnvDTE.Document document);
		EnvDTE.FileCodeModel GetFileCodeModel(EnvDTE.TextDocument document);
	}
}
