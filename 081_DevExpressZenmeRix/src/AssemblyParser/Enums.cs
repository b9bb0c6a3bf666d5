using System;
using System.ComponentModel;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.AssemblyParser {
	internal enum Machine {
		i386 = 0x014c,
		AMD64 = 0x8664
	}

	internal enum ReadMode {
		UInt16,
		UInt32,
		Int32
	}

	/// <summary>
	/// Order matches the metadata table numbers, so each member's value is its table index and bit
	/// position in the Valid mask.
	/// </summary>
	internal enum TableType {
		Module,
		TypeRef,
		TypeDef,
		FieldPtr,
		Field,
		MethodPtr,
		MethodDef,
		ParamPtr,
		Param,
		InterfaceImpl,
		MemberRef,
		Constant,
		CustomAttribute,
		FieldMarshal,
		DeclSecurity,
		ClassLayout,
		FieldLayout,
		StandAloneSig,
		EventMap,
		EventPtr,
		Event,
		PropertyMap,
		PropertyPtr,
		Property,
		MethodSemantics,
		MethodImpl,
		ModuleRef,
		TypeSpec,
		ImplMap,
		FieldRVA,
		ENCLog,
		ENCMap,
		Assembly,
		AssemblyProcessor,
		AssemblyOS,
		AssemblyRef,
		AssemblyRefProcessor,
		AssemblyRefOS,
		File,
		ExportedType,
		ManifestResource,
		NestedClass,
		GenericParam,
		MethodSpec,
		GenericParamConstraint,
		/// <summary>
		/// Count is the number of real tables; None marks no table.
		/// </summary>
		Count,
		None,
	}
}

namespace DevExpress.ZenmeRix.MetaData {
	public enum CustomAttributeArgumentType {
		PrimitiveValue = 0,
		EnumElement = 1,
		TypeOfExpression = 2
	}

	/// <summary>
	/// Values are the flag values of exception clauses in a method body's section data.
	/// </summary>
	public enum ExceptionHandlerType {
		TypedExceptionClause = 0,
		ExceptionFilterAndHanlderClause = 1,
		FinallyClause = 2,
		FaultClause = 4
	}

	[Flags]
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public enum DisplayTextOptions {
		None = 0,
		FullNames = 1,
		QualifyNames = 2,
		IncludeCustomModifiers = 4,
		UseGenericParameterNames = 8,
		UseFullAssemblyNames = 16,
		All = FullNames | QualifyNames | IncludeCustomModifiers | UseGenericParameterNames | UseFullAssemblyNames,
		/// <summary>The names the decompiler window asks for: the plain name, the qualified name, the generic parameters.</summary>
		NameOnly = None,
		FullyQualifiedName = FullNames | QualifyNames,
		TypeParameters = UseGenericParameterNames,
		/// <summary>Parts of a member's display text (parameters, modifiers, type, visibility and kind prefixes, C# spelling): read by the display text that knows them, else ignored.</summary>
		Parameters = 32,
		ModifierList = 64,
		TypeInfo = 128,
		USE_VISIBLITY_PREFIX = 256,
		USE_CLASS_KIND_PREFIX = 512,
		USE_MEMBER_KIND_PREFIX = 1024,
		USE_CSHARP = 2048
	}
}
