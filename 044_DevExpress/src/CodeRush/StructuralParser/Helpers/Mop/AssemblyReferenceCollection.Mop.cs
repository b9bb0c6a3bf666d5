using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class AssemblyReferenceCollection
	{
		/// <summary>Typed walk over the references, so foreach with var sees AssemblyReference.</summary>
		public new IEnumerator<AssemblyReference> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}
	}
}
