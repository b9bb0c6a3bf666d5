using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Syntax {
	public abstract partial class TypeExpressionSyntaxBuilder {
		/// <summary>
		/// A type's metadata name (with its arity suffix, List`1) and, for a top-level System type
		/// that a keyword stands for (System.Int32: int), that special type.
		/// </summary>
		string GetTypeName(TypeDefinition definition, IAssemblyItem assembly, out SpecialType specialType) {
			MetadataReader reader = assembly.Reader;
			string name = reader.GetString(definition.Name);
			specialType = definition.GetDeclaringType().IsNil ? SpecialTypes.GetSpecialType(name, reader.GetString(definition.Namespace)) : SpecialType.None;
			return name;
		}
		string GetTypeName(TypeReference reference, IAssemblyItem assembly, out SpecialType specialType) {
			MetadataReader reader = assembly.Reader;
			string name = reader.GetString(reference.Name);
			specialType = reference.ResolutionScope.Kind != HandleKind.TypeReference ? SpecialTypes.GetSpecialType(name, reader.GetString(reference.Namespace)) : SpecialType.None;
			return name;
		}
	}
}
