/*
 * Filter that matches every object; its serialized form is only the type name line written by
 * SLFilterBase, so Deserialize reads nothing.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Silverlight.Testing.UnitTesting.Metadata;

namespace CR_SlUnitTesting
{
	public class SLAssemblyFilter : SLFilterBase
	{
		public override bool Match(object obj)
		{
			return true;
		}

		protected internal override void Serialize(StreamWriter writer)
		{
			base.Serialize(writer);
		}

		protected internal override void Deserialize(StreamReader reader)
		{
		}
	}
}
