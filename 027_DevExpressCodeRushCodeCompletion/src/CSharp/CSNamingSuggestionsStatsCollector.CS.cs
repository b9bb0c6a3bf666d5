/*
 * Counts how often each identifier name is used for locals and parameters whose type is a built-in
 * type or var in a C# syntax tree. Collect creates an empty stats object, walks the node with the
 * nested walker and returns the filled stats. The walker records each local name both under its
 * declared type and under the var bucket, so suggestions for var declarations draw on names used
 * with explicit types too. Parameters are counted only under their own type.
 */
namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.CSharp {
	using System.Collections.Generic;
	using Microsoft.CodeAnalysis;
	using DevExpress.CodeAnalysis;
	using Platform.Text;
	using Statistics;
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using Microsoft.CodeAnalysis.CSharp;
	using Microsoft.CodeAnalysis.Text;

	public class CSNamingSuggestionsStatsCollector : INamingSuggestionsStatsCollector {
		public NamingSuggestionsStats Collect(SyntaxNode node) {
			NamingSuggestionsStats stats = new NamingSuggestionsStats();
			new CSNamingSuggestionsSyntaxWalker(stats).Visit(node);
			return stats;
		}

		class CSNamingSuggestionsSyntaxWalker : CSharpSyntaxWalker {
			NamingSuggestionsStats stats;
			Dictionary<string, int> varStats;
			internal CSNamingSuggestionsSyntaxWalker(NamingSuggestionsStats stats) : base() {
				this.stats = stats;
				// Fetched once in the constructor so every local name can also be added to the var
				// bucket without another lookup per declaration.
				varStats = stats.GetOrAddTypeRepository(DeclarationType.Local, "var");
			}

			/// <summary>
			/// Only C# keyword types, their framework names and var pass, matched exactly against
			/// the source text; qualified forms such as System.String, nullable or generic types
			/// fall through to false.
			/// </summary>
			bool NeedUseStatsSuggestions(string typeName) {
				if(string.IsNullOrEmpty(typeName)) {
					return false;
				}
				switch(typeName) {
					case "string":
					case "String":

					case "bool":
					case "Boolean":

					case "char":
					case "Char":

					case "sbyte":
					case "SByte":

					case "byte":
					case "Byte":

					case "short":
					case "Int16":

					case "int":
					case "Int32":

					case "long":
					case "Int64":

					case "ushort":
					case "UInt16":

					case "uint":
					case "UInt32":

					case "ulong":
					case "UInt64":

					case "float":
					case "Single":

					case "double":
					case "Double":

					case "decimal":
					case "Decimal":

					case "object":
					case "Object":

					case "var":
						return true;
				}
				return false;
			}
			string GetTypeName(TypeSyntax type) {
				if(type == null || type.IsMissing) {
					return null;
				}
				// The type's text from ToString is checked against the filter; a missing, rejected
				// or filtered type yields null, which every caller treats as a reason to skip.
				string result = StringStorage.Intern(type.ToString());
				if(!NeedUseStatsSuggestions(result)) {
					return null;
				}
				return result;
			}
			public override void VisitLocalDeclarationStatement(LocalDeclarationStatementSyntax node) {
				// The base visit runs first, so declarations nested inside this statement are
				// still walked even when one of the early returns below skips this statement's own
				// variables.
				base.VisitLocalDeclarationStatement(node);
				if(node.Declaration == null) {
					return;
				}
				string typeName = GetTypeName(node.Declaration.Type);
				if(string.IsNullOrEmpty(typeName)) {
					return;
				}
				Dictionary<string, int> typeNameToValueCollection = stats.GetOrAddTypeRepository(DeclarationType.Local, typeName);
				if(typeNameToValueCollection == null) {
					return;
				}
				var declarations = node.Declaration.Variables;
				if(!declarations.Any()) {
					return;
				}
				foreach(var declaration in declarations) {
					if(declaration.IsMissing) {
						continue;
					}
					string valueName = StringStorage.Intern(declaration.Identifier.Text);
					if(string.IsNullOrEmpty(valueName)) {
						continue;
					}
					stats.AddOrIncrementValue(typeNameToValueCollection, valueName, 1);
					// For int a, b; each name gets +1 under int and +1 under var. When the
					// returned repository is varStats itself, this reference check keeps a var
					// local from being counted twice in the same dictionary.
					if(typeNameToValueCollection != varStats) {
						stats.AddOrIncrementValue(varStats, valueName, 1);
					}
				}
			}
			/// <summary>
			/// Base is not called, so nothing beneath a parameter is walked; lambda parameters
			/// without a written type have a null Type and are skipped by GetTypeName.
			/// </summary>
			public override void VisitParameter(ParameterSyntax node) {
				if(node == null) {
					return;
				}
				string typeName = GetTypeName(node.Type);
				if(string.IsNullOrEmpty(typeName)) {
					return;
				}
				var typeNameToValueCollection = stats.GetOrAddTypeRepository(DeclarationType.Parameter, typeName);
				if(typeNameToValueCollection == null) {
					return;
				}
				string valueName = StringStorage.Intern(node.Identifier.Text);
				if(string.IsNullOrEmpty(valueName)) {
					return;
				}
				stats.AddOrIncrementValue(typeNameToValueCollection, valueName, 1);
			}
		}
	}
}
