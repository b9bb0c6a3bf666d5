/*
 * Spell checker option enums: dictionary kinds, combinable check contexts and marker visit
 * results.
 */
using System;

namespace CR_SpellChecker
{
	[Serializable]
	public enum SpellDictionaryType
	{
		Standard,

		OpenOffice,

		Custom
	}

	/// <summary>
	/// Powers of two, so contexts combine by bitwise OR, e.g. Comments | Strings = 3.
	/// </summary>
	[Flags]
	public enum SpellCheckContexts
	{
		None = 0,

		Comments = 1,

		Strings = 2,

		XMLDocComments = 4,

		HtmlAttribute = 8,

		HtmlText = 16,

		MemberName = 32
	}

	public enum MarkerVisitResult
	{
		Success = 0,

		Stop = 1,

		NeedRemove = 2
	}

}
