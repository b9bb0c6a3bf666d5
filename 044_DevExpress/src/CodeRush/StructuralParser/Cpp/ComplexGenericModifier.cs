using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Several generic headers before one declaration, in order (each a detail node too).</summary>
	[Serializable]
	public class ComplexGenericModifier : GenericModifier
	{
		readonly List<GenericModifier> _GenericModifiers = new List<GenericModifier>();

		public List<GenericModifier> GenericModifiers { get { return _GenericModifiers; } }
	}
}
