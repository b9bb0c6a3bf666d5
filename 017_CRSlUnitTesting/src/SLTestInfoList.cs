/*
 * Test descriptions reported to the host page: SLTestInfo holds one test as five string lines, and
 * SLTestInfoList writes a FilteredTests line, a count line and then each SLTestInfo in order.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace CR_SlUnitTesting
{
	public class SLTestInfo : SLSerializationBase
	{
		public string Name;
		public string Type;
		public string Description;
		public string Category;
		/// <summary>
		/// CodeRushTestRunFilter fills Key with the method name.
		/// </summary>
		public string Key;

		public SLTestInfo()
		{
		}

		public SLTestInfo(string type, string name, string description, string category, string key)
		{
			Type = type;
			Name = name;
			Description = description;
			Category = category;
			Key = key;
		}

		protected internal override void Serialize(StreamWriter writer)
		{
			WriteString(writer, Type);
			WriteString(writer, Name);
			WriteString(writer, Description);
			WriteString(writer, Category);
			WriteString(writer, Key);
		}

		protected internal override void Deserialize(StreamReader reader)
		{
			Type = ReadString(reader);
			Name = ReadString(reader);
			Description = ReadString(reader);
			Category = ReadString(reader);
			Key = ReadString(reader);
		}
	}

	public class SLTestInfoList : SLSerializationBase
	{
		List<SLTestInfo> _Tests = new List<SLTestInfo>();

		public SLTestInfoList()
		{
			// -1 stays in place unless a caller sets a count, as CodeRushHarness does with its
			// total method count.
			FilteredTests = -1;
		}

		public void Add(SLTestInfo test)
		{
			// Null entries are ignored, so Count counts only real tests.
			if (test == null)
			{
				return;
			}

			_Tests.Add(test);
		}

		protected internal override void Serialize(StreamWriter writer)
		{
			WriteInt32(writer, FilteredTests);
			WriteInt32(writer, _Tests.Count);
			foreach (SLTestInfo test in Tests)
			{
				test.Serialize(writer);
			}
		}

		protected internal override void Deserialize(StreamReader reader)
		{
			FilteredTests = ReadInt32(reader);
			// Clearing first means deserializing replaces earlier contents instead of appending to
			// them.
			_Tests.Clear();

			int count = ReadInt32(reader);
			for (int i = 0; i < count; i++)
			{
				SLTestInfo test = new SLTestInfo();
				test.Deserialize(reader);
				_Tests.Add(test);
			}
		}

		public IEnumerable<SLTestInfo> Tests
		{
			get
			{
				return _Tests;
			}
		}

		public int FilteredTests
		{
			get;
			set;
		}

		public int Count
		{
			get
			{
				return _Tests.Count;
			}
		}
	}
}
