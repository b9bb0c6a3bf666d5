/*
 * Holds an ordered list of TestReportItem objects, sorts it in place and saves or loads it as a
 * binary file. The two sorts reorder entries by adjacent swaps through the index setter, and
 * SortByFailed also walks down into each item's own child collection. LoadFromFile gives the
 * formatter a nested binder that accepts only type names from this assembly and a narrow set of
 * core library types, so that reading a file cannot produce other types.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace DevExpress.CodeRush.Core.Testing {

	[Serializable]
	public class TestReportItemCollection: CollectionBase {
		public TestReportItemCollection() { }
		public TestReportItemCollection(TestReportItemCollection items) {
			AddRange(items);
		}
		public int Add(TestReportItem item) {
			return List.Add(item);
		}
		public void AddRange(TestReportItemCollection items) {
			foreach (TestReportItem item in items) {
				List.Add(item);
			}
		}
		/// <summary>
		/// Compares with the == operator, so a match is the first element for which that operator
		/// is true, or -1 if none.
		/// </summary>
		public int IndexOf(TestReportItem item) {
			for (int i = 0; i < List.Count; i++) {
				if (this[i] == item) {
					return i;
				}
			}
			return -1;
		}
		public void Insert(int index, TestReportItem item) {
			List.Insert(index, item);
		}
		public void Remove(TestReportItem item) {
			List.Remove(item);
		}
		public TestReportItem Find(TestReportItem item) {
			foreach (TestReportItem nextItem in this) {
				if (nextItem == item) {
					return nextItem;
				}
			}
			return null;
		}
		public TestReportItem FindByName(string name) {
			foreach (TestReportItem nextItem in this) {
				if (nextItem.Name == name) {
					return nextItem;
				}
			}
			return null;
		}
		/// <summary>
		/// Always false for a null item, because Find returns null both for a match on null and for
		/// no match.
		/// </summary>
		public bool Contains(TestReportItem item) {
			return Find(item) != null;
		}
		/// <summary>
		/// Concatenates each item's own text in list order; an empty collection gives an empty
		/// string.
		/// </summary>
		public string ToStringWithNodes(string separator) {
			string result = "";
			foreach (TestReportItem item in this) {
				result += item.ToStringWithNodes(separator);
			}
			return result;
		}
		// Bubble Sort
		public void SortByName() {
			bool AllItemsSorted = false;
			while(!AllItemsSorted) {
				AllItemsSorted = true;
				// Each pass swaps adjacent pairs whose names are out of order, and passes repeat
				// until one makes no swap; zero or one item ends after one pass.
				for(int i = 1; i < Count; i++) {
					if (System.String.Compare(this[i-1].Name, this[i].Name) == 1) {
						AllItemsSorted = false;
						// Exchange
						TestReportItem temporaryItem = this[i-1];
						this[i-1] = this[i];
						this[i] = temporaryItem;
					}
				}
			}
		}
		public void SortByFailed() {
			// Children are ordered first, so every level of the tree ends up with failed items in
			// front.
			foreach (TestReportItem item in this) {
				item.Items.SortByFailed();
			}
			// Bubble Sort
			bool AllItemsSorted = false;
			while(!AllItemsSorted) {
				AllItemsSorted = true;
				for(int i = 1; i < Count; i++) {
					// Only a non-failed item directly before a failed one is swapped, so order
					// within each group is kept: Passed, Failed, Passed, Failed becomes Failed,
					// Failed, Passed, Passed.
					if (this[i-1].Status != TestState.Failed && this[i].Status == TestState.Failed) {
						AllItemsSorted = false;
						// Exchange
						TestReportItem temporaryItem = this[i-1];
						this[i-1] = this[i];
						this[i] = temporaryItem;
					}
				}
			}
		}
		public void SaveToFile(string file) {
			// An empty path does nothing, and any write or serialization exception is swallowed,
			// so callers get no sign of failure.
			if (string.IsNullOrEmpty(file)) return;
			try {
				using (FileStream stream = new FileStream(file, FileMode.Create, FileAccess.Write)) {
					BinaryFormatter serializer = new BinaryFormatter();
					serializer.Serialize(stream, this);
				}
			}
			catch { }
		}
		public static TestReportItemCollection LoadFromFile(string file) {
			TestReportItemCollection result = new TestReportItemCollection();
			// A missing path, missing file or failed read all yield an empty collection rather
			// than null.
			if (string.IsNullOrEmpty(file)) return result;
			if (!File.Exists(file)) return result;
			try {
				using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read)) {
					BinaryFormatter deserializer = new BinaryFormatter();
					deserializer.Binder = new ReportTypeBinder();
					result = (TestReportItemCollection)deserializer.Deserialize(stream);
				}
			}
			catch { }
			return result;
		}
		public TestReportItem this[int index] {
			get { return (TestReportItem)List[index]; }
			set { List[index] = value; }
		}
		public TestReportItem this[string name] {
			get {
				foreach (TestReportItem nextItem in this) {
					if (nextItem.Name == name) {
						return nextItem;
					}
				}
				return null;
			}
		}

		sealed class ReportTypeBinder: SerializationBinder {
			public override Type BindToType(string assemblyName, string typeName) {
				// Returning null lets the formatter bind the allowed type in its default way; any
				// other name aborts deserialization, which LoadFromFile's catch turns into an
				// empty result.
				if (IsAllowedType(assemblyName, typeName))
					return null;
				throw new SerializationException("Type is not allowed in a test report: " + typeName);
			}
			static bool IsAllowedType(string assemblyName, string typeName) {
				if (string.IsNullOrEmpty(assemblyName) || string.IsNullOrEmpty(typeName))
					return false;
				string simpleName = new AssemblyName(assemblyName).Name;
				string ownName = typeof(TestReportItemCollection).Assembly.GetName().Name;
				bool allowed = simpleName == ownName || (simpleName == "mscorlib" && IsAllowedCoreType(typeName));
				if (!allowed)
					return false;
				// A bracket marks generic arguments, and each argument must pass the same check.
				int genericStart = typeName.IndexOf('[');
				return genericStart < 0 || AreTypeArgumentsAllowed(typeName, genericStart);
			}
			/// <summary>
			/// Depth 1 is the argument list and depth 2 one argument; for List`1[[System.Int32,
			/// mscorlib]] the text System.Int32, mscorlib is checked when its closing bracket is
			/// reached.
			/// </summary>
			static bool AreTypeArgumentsAllowed(string typeName, int start) {
				int depth = 0;
				int argStart = -1;
				for (int i = start; i < typeName.Length; i++) {
					char c = typeName[i];
					if (c == '[') {
						depth++;
						if (depth == 2)
							argStart = i + 1;
					}
					else if (c == ']') {
						if (depth == 2 && argStart >= 0) {
							if (!IsAllowedTypeArgument(typeName.Substring(argStart, i - argStart)))
								return false;
							argStart = -1;
						}
						depth--;
					}
					else if (depth == 1 && c != ',' && c != '*' && c != ' ')
						return false;
					else if (depth <= 0)
						return false;
				}
				return depth == 0;
			}
			/// <summary>
			/// Splits at the first comma outside brackets into type name and assembly name; an
			/// argument with no assembly part is rejected.
			/// </summary>
			static bool IsAllowedTypeArgument(string argument) {
				int depth = 0;
				for (int i = 0; i < argument.Length; i++) {
					char c = argument[i];
					if (c == '[')
						depth++;
					else if (c == ']')
						depth--;
					else if (c == ',' && depth == 0)
						return IsAllowedType(argument.Substring(i + 1).Trim(), argument.Substring(0, i).Trim());
				}
				return false;
			}
			static bool IsAllowedCoreType(string typeName) {
				if (string.IsNullOrEmpty(typeName))
					return false;
				// Rejects the delegate holder and its nested types whatever the namespace rules
				// below would allow.
				if (typeName == "System.DelegateSerializationHolder" || typeName.StartsWith("System.DelegateSerializationHolder+"))
					return false;
				string baseName = typeName;
				int genericStart = baseName.IndexOf('[');
				if (genericStart >= 0)
					baseName = baseName.Substring(0, genericStart);
				// Collection types pass unless their name contains Comparer.
				if (baseName.StartsWith("System.Collections.Generic.") || baseName.StartsWith("System.Collections."))
					return baseName.IndexOf("Comparer") < 0;
				// Other core types pass only if they sit directly in System, so System.String
				// passes and System.IO.FileInfo fails.
				return baseName.StartsWith("System.") && baseName.IndexOf('.', "System.".Length) < 0;
			}
		}
	}
}
