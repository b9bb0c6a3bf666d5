/*
 * Declares the code-model queries the completion UI relies on: methods by name, field
 * declarations, a type, and a grouping of completion strings. Methods, parameters and types are
 * described only by names and flags, and the underlying element is kept as an untyped object.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Text;

namespace DevExpress.IntelliRush.Core {
	public interface IEngineService {
		IIntelliRushSessionContext Context { get; set; }
		IEnumerable<IMethod> FindMethods(string name);
		IElement FindFieldDeclaration(string name);
		IType FindType();
		IDictionary<string, IEnumerable<string>> GetCompletionTypeMap(IEnumerable<string> completions);
	}
	public interface IMethod {
		object Element { get; }
		string Name { get; }
		string ParentTypeName { get; }
		bool IsExtensionMethod { get; }
		IEnumerable<IParameter> Parameters { get; }
	}
	public interface IParameter {
		string Name { get; }
		string TypeName { get; }
		bool IsOut { get; }
		bool IsRef { get; }
	}
	public interface IType {
		string Name { get; }
		string FullName { get; }
	}
}
