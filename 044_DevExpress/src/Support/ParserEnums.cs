using System;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// How a file is parsed; the flags combine.
	/// </summary>
	[Flags]
	public enum ParsingMode {
		Normal = 0,
		Default = Normal,
		/// <summary>Comments are bound into the parse tree.</summary>
		BindComments = 1,
		AllowComments = BindComments,
		/// <summary>The user's formatting is kept with the elements.</summary>
		SaveUserFormat = 2,
		/// <summary>The text open in memory is parsed even where a cached or disk copy exists.</summary>
		ForceParseInMemoryFile = 4,
	}

	/// <summary>
	/// The build action of a project item, numbered as the project system numbers it.
	/// </summary>
	public enum SourceFileBuildAction {
		None = 0,
		Compile = 1,
		Content = 2,
		EmbeddedResource = 3,
		/// <summary>A file that holds accessor definitions for another file.</summary>
		AccessorDefinition = 4,
	}

	/// <summary>
	/// The target framework of a project. None: the project names none; Undefined: not known.
	/// </summary>
	public enum FrameworkVersion {
		Undefined = -1,
		None = 0,
		Framework1_0,
		Framework1_1,
		Framework2_0,
		Framework3_0,
		Framework3_5,
		Framework4_0,
		Framework4_5,
		// 4.6.x, 4.7.x and 4.8.x, each read as one version as the loader reads 4.5.x.
		Framework4_6,
		Framework4_7,
		Framework4_8,
		// The LINQ conversion's name.
		Framework35 = Framework3_5,
		// The names the consolidation plug-in (006) gives the versions.
		v10 = Framework1_0, v11 = Framework1_1, v20 = Framework2_0, v30 = Framework3_0, v35 = Framework3_5, v40 = Framework4_0,
		// The contexts plug-in's names (106): Unknown sorts below every version.
		Unknown = Undefined, Framework_4_5 = Framework4_5,
		// The parallel refactorings' names.
		v3_5 = Framework3_5, v4_0 = Framework4_0,
		// Introduce parameter object's name.
		Framework40 = Framework4_0,
	}

	/// <summary>
	/// How a C++ project uses the CLR, numbered as the project property that holds it.
	/// </summary>
	public enum CLRSupportType {
		NoCLRSupport = 0,
		CLRSupport = 1,
		PureCLRSupport = 2,
		SafeCLRSupport = 3,
		OldSyntaxCLRSupport = 4,
	}

	public enum OptionStrict {
		Off = 0,
		On = 1,
	}
	public enum OptionInfer {
		Off = 0,
		On = 1,
	}
	/// <summary>On, the language's default, is the zero value.</summary>
	public enum OptionExplicit {
		On = 0,
		Off = 1,
	}

	/// <summary>
	/// The language level a parser reads, by the IDE release that brought it.
	/// </summary>
	public enum ParserVersion {
		VisualStudio2008 = 4,
		Dev10 = 5,
		Dev11 = 6,
		Dev12 = 7,
		Dev14 = 8,
		Dev15 = 9,
		Dev16 = 10,
		Dev17 = 11,
		Dev18 = 12,
		VisualStudio2010 = Dev10,
	}
}
