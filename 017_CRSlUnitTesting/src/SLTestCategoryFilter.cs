/*
 * Filter that accepts test methods whose Category is in its list, while objects that are not
 * ITestMethod always match. It is serialized as a count line followed by one line per category.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Silverlight.Testing.UnitTesting.Metadata;
using System.Collections.Generic;

namespace CR_SlUnitTesting
{
	public class SLTestCategoryFilter : SLFilterBase
	{
		List<string> _Categories;

		public SLTestCategoryFilter()
		{
		}

		public SLTestCategoryFilter(IEnumerable<string> categories)
		{
			if (categories == null)
			{
				return;
			}

			_Categories = new List<string>(categories);
		}

		protected internal override void Serialize(StreamWriter writer)
		{
			base.Serialize(writer);
			int count = _Categories == null ? 0 : _Categories.Count;
			WriteInt32(writer, count);
			for (int i = 0; i < count; i++)
			{
				WriteString(writer, _Categories[i]);
			}
		}

		protected internal override void Deserialize(StreamReader reader)
		{
			int count = ReadInt32(reader);
			// Always non-null after deserializing, even for a count of 0.
			_Categories = new List<string>();
			for (int i = 0; i < count; i++)
			{
				_Categories.Add(ReadString(reader));
			}
		}

		public override bool Match(object obj)
		{
			ITestMethod testMethod = obj as ITestMethod;
			if (testMethod == null)
			{
				return true;
			}

			// Set only by the IEnumerable constructor with a non-null argument or by Deserialize;
			// while unset, no method matches.
			if (_Categories == null)
			{
				return false;
			}

			return _Categories.Contains(testMethod.Category);
		}
	}
}
