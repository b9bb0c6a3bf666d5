/*
 * Holds fixed display text for each code provider as nested constants, so callers refer to them as
 * Strings.CodeProviders.Name.
 */
namespace Code_Declare {

	class Strings {
		public class CodeProviders {
			public const string DeclareEnum = "Declare Enum";
			public const string DeclareEnumElement = "Declare Enum Element";
			public const string DeclareEvent = "Declare Event";
			public const string DeclareProperty = "Declare Property";
			/// <summary>
			/// Kept distinct from DeclareProperty so the two property providers carry different
			/// text.
			/// </summary>
			public const string DeclarePropertyAuto = "Declare Property (auto-implemented)";
			public const string DeclareMethod = "Create Method Stub";
			public const string DeclareConstructor = "Declare Constructor";
		}
	}
}
