/*
 * Filter holding a list of test full names: a string matches when it equals one of them exactly,
 * and a null, empty or non-string object always matches. It is serialized as a count line followed
 * by one line per name.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Silverlight.Testing.UnitTesting.Metadata;
using System.Collections.Generic;

namespace CR_SlUnitTesting
{
	public class SLTestsFilter : SLFilterBase
	{
		string[] _Tests;

		public SLTestsFilter()
		{
		}

		public SLTestsFilter(string[] tests)
		{
			_Tests = tests;
		}

		protected internal override void Deserialize(StreamReader reader)
		{
			int count = ReadInt32(reader);
			List<string> tests = new List<string>();
			for (int i = 0; i < count; i++)
			{
				// An entry written as the null marker is read back as null and never equals a
				// non-empty name.
				tests.Add(ReadString(reader));
			}
			_Tests = tests.ToArray();
		}

		protected internal override void Serialize(StreamWriter writer)
		{
			base.Serialize(writer);
			WriteInt32(writer, _Tests.Length);
			foreach (string test in _Tests)
			{
				WriteString(writer, test);
			}
		}

		public override bool Match(object obj)
		{
			string fullName = obj as string;
			if (string.IsNullOrEmpty(fullName))
			{
				return true;
			}

			foreach (string test in _Tests)
			{
				if (string.Compare(test, fullName) == 0)
				{
					return true;
				}
			}

			return false;
		}
	}
}
