/*
 * Run request received from the host page: the assembly to test, provider and project names, the
 * filters, and extra assemblies to scan for test providers. Fields are written as three strings, a
 * filter count with each filter's type-tagged form, then an assembly count and one line per
 * assembly.
 */
using System.IO;
using System.Collections.Generic;

namespace CR_SlUnitTesting
{
	public class SLTestExecuteInfo : SLSerializationBase
	{
		public string TestingAssembly { get; set; }
		public SLFilterBase[] Filters { get; set; }
		public string[] Assemblies { get; set; }
		public string ProviderName { get; set; }
		public string ProjectName { get; set; }

		protected internal override void Serialize(StreamWriter writer)
		{
			WriteString(writer, TestingAssembly);
			WriteString(writer, ProviderName);
			WriteString(writer, ProjectName);

			WriteInt32(writer, Filters.Length);
			foreach (SLFilterBase filter in Filters)
			{
				filter.Serialize(writer);
			}

			WriteInt32(writer, Assemblies.Length);
			foreach (string assembly in Assemblies)
			{
				WriteString(writer, assembly);
			}
		}

		protected internal override void Deserialize(StreamReader reader)
		{
			TestingAssembly = ReadString(reader);
			ProviderName = ReadString(reader);
			ProjectName = ReadString(reader);

			int count = ReadInt32(reader);

			List<SLFilterBase> filters = new List<SLFilterBase>();
			for (int i = 0; i < count; i++)
			{
				// Unrecognized filters come back as null and are dropped, so Filters may be
				// shorter than the count read.
				SLFilterBase filter = SLFilterBase.DeserializeFilter(reader);
				if (filter != null)
				{
					filters.Add(filter);
				}
			}
			Filters = filters.ToArray();

			count = ReadInt32(reader);
			List<string> assemblies = new List<string>();
			for (int i = 0; i < count; i++)
			{
				string assembly = ReadString(reader);
				// Empty or null assembly entries are skipped.
				if (!string.IsNullOrEmpty(assembly))
				{
					assemblies.Add(assembly);
				}
			}
			Assemblies = assemblies.ToArray();
		}
	}
}
