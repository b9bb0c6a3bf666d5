using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.DisplayText;

namespace DevExpress.CodeRush.Metadata {
	/// <summary>
	/// The decompiler service's use of a path: a name with a parameter list ("Type.Method(int count)") picks one of
	/// a method's overloads, and the destination of the last path built names the declaration to look for.
	/// </summary>
	public partial class MetadataPathBuilder {
		Stack<Handle> lastPath;

		/// <summary>The options an overload's text is built with to match the name's parameter list.</summary>
		public DisplayTextOptions MemberDisplayOptions { get; set; } = DisplayTextOptions.MemberDisplayOptions;

		/// <summary>The definition the last path built leads to; a nil handle when it led nowhere.</summary>
		public Handle GetDestination() => lastPath != null && lastPath.Count > 0 ? lastPath.Peek() : default(Handle);

		/// <summary>The overload whose text is the name with its parameter list, else the one with as many parameters, else the first.</summary>
		MethodDefinitionHandle FindOverload(MetadataReader reader, List<MethodDefinitionHandle> methods, string text) {
			foreach (MethodDefinitionHandle handle in methods)
				if (string.Equals(assembly.NameBuilder.Build(reader.GetMethodDefinition(handle), MemberDisplayOptions), text, ComparisonType))
					return handle;
			string list = text.Substring(text.IndexOf('(') + 1).TrimEnd(')').Trim();
			int count = list.Length == 0 ? 0 : TopLevelCommas(list) + 1;
			foreach (MethodDefinitionHandle handle in methods)
				if (reader.GetMethodDefinition(handle).GetParameters().Select(reader.GetParameter).Count(p => p.SequenceNumber > 0) == count)
					return handle;
			return methods[0];
		}
		static int TopLevelCommas(string list) {
			int depth = 0, commas = 0;
			foreach (char c in list) {
				if (c == '<' || c == '[' || c == '(')
					depth++;
				else if (c == '>' || c == ']' || c == ')')
					depth--;
				else if (c == ',' && depth == 0)
					commas++;
			}
			return commas;
		}

		/// <summary>The declaration name of the definition a handle gives (types, methods, fields, properties, events).</summary>
		public static string DeclarationName(Handle handle, IAssemblyItem assembly) {
			MetadataReader reader = assembly.Reader;
			switch (handle.Kind) {
				case HandleKind.TypeDefinition: return DeclarationName(reader.GetTypeDefinition((TypeDefinitionHandle)handle), assembly);
				case HandleKind.MethodDefinition: return DeclarationName(reader.GetMethodDefinition((MethodDefinitionHandle)handle), assembly);
				case HandleKind.FieldDefinition: return DeclarationName(reader.GetFieldDefinition((FieldDefinitionHandle)handle), assembly);
				case HandleKind.PropertyDefinition: return DeclarationName(reader.GetPropertyDefinition((PropertyDefinitionHandle)handle), assembly);
				case HandleKind.EventDefinition: return NavName(reader.GetEventDefinition((EventDefinitionHandle)handle), assembly, DeclarationOptions);
				default: return null;
			}
		}
	}
}
