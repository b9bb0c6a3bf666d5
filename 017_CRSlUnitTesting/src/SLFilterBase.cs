/*
 * Base class for test filters, whose serialized form starts with a line holding the concrete
 * type's short name followed by that type's own fields. DeserializeFilter reads the name line,
 * creates the matching filter and lets it read the rest; an unrecognized name, or a null reader,
 * yields null.
 */
using System.IO;

namespace CR_SlUnitTesting
{
	public abstract class SLFilterBase : SLSerializationBase
	{
		public abstract bool Match(object obj);

		protected internal static SLFilterBase DeserializeFilter(StreamReader reader)
		{
			if (reader == null)
			{
				return null;
			}

			SLFilterBase filter = null;

			string sType = reader.ReadLine();

			if (sType == typeof(SLAssemblyFilter).Name)
			{
				filter = new SLAssemblyFilter();
			}
			else if (sType == typeof(SLNamespaceFilter).Name)
			{
				filter = new SLNamespaceFilter();
			}
			else if (sType == typeof(SLTestMethodFilter).Name)
			{
				filter = new SLTestMethodFilter();
			}
			else if (sType == typeof(SLTestsFilter).Name)
			{
				filter = new SLTestsFilter();
			}
			else if (sType == typeof(SLTypeFilter).Name)
			{
				filter = new SLTypeFilter();
			}
			else if (sType == typeof(SLTestCategoryFilter).Name)
			{
				filter = new SLTestCategoryFilter();
			}

			if (filter != null)
			{
				filter.Deserialize(reader);
			}

			return filter;
		}

		protected internal override void Serialize(StreamWriter writer)
		{
			if (writer == null)
			{
				return;
			}

			WriteString(writer, GetType().Name);
		}
	}
}
