/*
 * Base for filters compared against one full name, serialized as the type name line followed by a
 * single line holding that name; a null or empty name is written as the null marker and read back
 * as null.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Silverlight.Testing.UnitTesting.Metadata;

namespace CR_SlUnitTesting
{
	public abstract class SLFullNameFilter : SLFilterBase
	{
		string _FullName;

		public SLFullNameFilter()
		{
		}

		public SLFullNameFilter(string fullName)
		{
			_FullName = fullName;
		}

		protected string FullName
		{
			get
			{
				return _FullName;
			}
		}

		protected internal override void Deserialize(StreamReader reader)
		{
			_FullName = ReadString(reader);
		}

		protected internal override void Serialize(StreamWriter writer)
		{
			base.Serialize(writer);
			WriteString(writer, _FullName);
		}
	}
}
