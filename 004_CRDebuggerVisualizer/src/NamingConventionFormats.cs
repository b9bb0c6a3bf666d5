/*
 * Holds ready-made NamingConventionFormat instances for common styles as shared static objects.
 * Their properties and allowed-character lists stay settable, so a change made through any of them
 * reaches every user.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
	internal static class NamingConventionFormats
	{
		public static readonly NamingConventionFormat PascalCase = new NamingConventionFormat()
		{
			Name = "PascalCase",
			CapitalizeFirstPart = true,
			CapitalizeSubsequentParts = true
		};

		/// <summary>
		/// The underscore- and hyphen-separated formats expect a separator element between words,
		/// while the plain Pascal and camel formats put nothing between parts.
		/// </summary>
		public static readonly NamingConventionFormat PascalCaseWithUnderscore = new NamingConventionFormat
		{
			Name = "Pascal_Case_With_Underscore",
			CapitalizeFirstPart = true,
			CapitalizeSubsequentParts = true,
			InterPartString = "_"
		};

		/// <summary>
		/// Differs from PascalCase only by the '_' added in the static constructor, which lets
		/// underscores stay inside a part instead of being dropped or rejected.
		/// </summary>
		public static readonly NamingConventionFormat PascalCaseAllowingUnderscore = new NamingConventionFormat
		{
			Name = "PascalCase_WithLegalUnderscore",
			CapitalizeFirstPart = true,
			CapitalizeSubsequentParts = true
		};

		static NamingConventionFormats()
		{
			// C# runs all static field initializers before this body, so
			// CamelCaseAllowingUnderscore is already built even though it is declared further
			// down.
			PascalCaseAllowingUnderscore.AllowedNonLetterCharacters.Add('_');
			CamelCaseAllowingUnderscore.AllowedNonLetterCharacters.Add('_');
		}

		public static readonly NamingConventionFormat CamelCase = new NamingConventionFormat
		{
			Name = "camelCase",
			CapitalizeFirstPart = false,
			CapitalizeSubsequentParts = true,
		};

		public static readonly NamingConventionFormat CamelCaseWithUnderscore = new NamingConventionFormat
		{
			Name = "camel_Case_With_Underscore",
			CapitalizeFirstPart = false,
			CapitalizeSubsequentParts = true,
			InterPartString = "_"
		};

		public static readonly NamingConventionFormat CamelCaseAllowingUnderscore = new NamingConventionFormat
		{
			Name = "camelCase_WithLegalUnderscore",
			CapitalizeFirstPart = false,
			CapitalizeSubsequentParts = true,
		};

		/// <summary>
		/// CapitalizeAllLetters makes CapitalizeFirstLetter return true for every part, so every
		/// letter becomes upper case.
		/// </summary>
		public static readonly NamingConventionFormat AllUpperWithUnderscore = new NamingConventionFormat
		{
			Name = "ALL_UPPER",
			CapitalizeAllLetters = true,
			InterPartString = "_"
		};

		public static readonly NamingConventionFormat AllUpperWithHyphen = new NamingConventionFormat
		{
			Name = "ALL-UPPER",
			CapitalizeAllLetters = true,
			InterPartString = "-"
		};

		/// <summary>
		/// With every capitalization flag false, each letter ends up lower case.
		/// </summary>
		public static readonly NamingConventionFormat AllLowerWithUnderscore = new NamingConventionFormat
		{
			Name = "all_lower",
			CapitalizeAllLetters = false,
			InterPartString = "_"
		};

		public static readonly NamingConventionFormat AllLowerWithHyphen = new NamingConventionFormat
		{
			Name = "all-lower",
			CapitalizeAllLetters = false,
			InterPartString = "-"
		};

		/// <summary>
		/// Only the first part starts with a capital, because CapitalizeSubsequentParts stays
		/// false.
		/// </summary>
		public static readonly NamingConventionFormat SentenceWithUnderscore = new NamingConventionFormat
		{
			Name = "The_sentence",
			CapitalizeFirstPart = true,
			InterPartString = "_"
		};

		public static readonly NamingConventionFormat SentenceWithHyphen = new NamingConventionFormat
		{
			Name = "The-sentence",
			CapitalizeFirstPart = true,
			InterPartString = "-"
		};


	}
}
