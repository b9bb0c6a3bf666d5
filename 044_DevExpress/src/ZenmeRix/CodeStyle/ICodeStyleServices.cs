/*
 * Read-only code style settings: which edit operations get formatted, the default visibility for
 * each member kind, name prefixes and suffixes for locals, parameters and fields, and the
 * formatting service, member section and namespace reference options. UseMemberSections and
 * NamespaceReferencesLocation are the only settable members.
 */
namespace DevExpress.ZenmeRix.CodeStyle {
	using System;
	using System.ComponentModel;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

	public interface ICodeStyleServices {
		bool SuppressDefaultAccessModifiers { get;}

		bool FormatTemplate { get; }

		bool FormatSmartPaste { get; } 
		bool FormatDuplicateLine { get; } 
		bool FormatMultiLineEmbedding { get; }
		bool FormatSingleLineEmbedding { get; }
		bool FormatAutoDeclaration { get; }

		/// <summary>
		/// Obsolete with no message and no error flag, so using it only warns; EditorBrowsable
		/// Never hides it from IntelliSense.
		/// </summary>
		[Obsolete, EditorBrowsable(EditorBrowsableState.Never)]
		bool FormatCodeLibraryClip { get; }

		bool FormatRefactoring { get; }
		bool FormatSelectionInversion { get; }

		/// <summary>
		/// Default visibility per member kind: fields, constants, methods, properties, events,
		/// top-level types and nested types each get their own value.
		/// </summary>
		MemberVisibility ScopeField { get; }

		MemberVisibility ScopeConstant { get; }

		MemberVisibility ScopeMethod { get; }

		MemberVisibility ScopeProperty { get; }

		MemberVisibility ScopeEvent { get; }

		MemberVisibility ScopeType { get; }

		MemberVisibility ScopeNestedType { get; }

		string PrefixLocal { get; }

		string SuffixLocal { get; }

		string PrefixParam { get; }

		string SuffixParam { get; }

		string PrefixField { get; }

		string SuffixField { get; }

		bool HasLocalStyle(string name);
		bool HasFieldStyle(string name);
		bool HasParamStyle(string name);

		IFormattingService Formatting { get; }
		bool UseMemberSections { get; set; }

		NamespaceReferencesLocation NamespaceReferencesLocation { get; set; }

		bool UseImplicitVariable { get; }
		bool UseBuiltInTypes { get; }

		/// <summary>
		/// Each old *Scope property is obsolete with a message naming its Scope* replacement; with
		/// no error flag, callers still compile, with a warning.
		/// </summary>
		[Obsolete("Use ScopeField instead."), EditorBrowsable(EditorBrowsableState.Never)]
		MemberVisibility FieldScope { get; }
		[Obsolete("Use ScopeConstant instead."), EditorBrowsable(EditorBrowsableState.Never)]
		MemberVisibility ConstantScope { get; }
		[Obsolete("Use ScopeMethod instead."), EditorBrowsable(EditorBrowsableState.Never)]
		MemberVisibility MethodScope { get; }
		[Obsolete("Use ScopeProperty instead."), EditorBrowsable(EditorBrowsableState.Never)]
		MemberVisibility PropertyScope { get; }
		[Obsolete("Use ScopeEvent instead."), EditorBrowsable(EditorBrowsableState.Never)]
		MemberVisibility EventScope { get; }
		[Obsolete("Use ScopeType instead."), EditorBrowsable(EditorBrowsableState.Never)]
		MemberVisibility TypeScope { get; }
		[Obsolete("Use ScopeNestedType instead."), EditorBrowsable(EditorBrowsableState.Never)]
		MemberVisibility NestedTypeScope { get; }
	}
}
