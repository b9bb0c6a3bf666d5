/*
 * Describes candidate extension-method conversions, each pairing a method parameter and its index
 * with an existing target type, or with none when a new class is needed. When there is no target
 * type, a unique class name based on "Extensions" is computed once and cached. The collection
 * holds these items, sorts them with the comparer, tests duplicates and finds items by target and
 * type name or by a submenu key. The comparer orders items by target name, then type name, then
 * parameter name.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_MakeExtensionMethod {
	public class MakeExtensionMethodItem {
		const string STR_ExtensionsClass = "Extensions";
		public Param Parameter;
		public TypeDeclaration TargetType;
		public int Index;
		/// <summary>
		/// Holds the generated class name after the first lookup, so later reads return the same
		/// name.
		/// </summary>
		string _NewTargetName;
		public MakeExtensionMethodItem(Param parameter, int index, TypeDeclaration targetType) {
			Parameter = parameter;
			TargetType = targetType;
			Index = index;
		}
		string GetUniqueName() {
			if (!String.IsNullOrEmpty(_NewTargetName))
				return _NewTargetName;
			// Searches the enclosing namespace for a free name, or the whole file when the
			// parameter has no namespace.
			Namespace infooNamespace = Parameter.GetParentNamespace();
			if (infooNamespace != null)
				_NewTargetName = NameCollision.GetUniqueNameInsideScope(infooNamespace, STR_ExtensionsClass);
			else
				_NewTargetName = NameCollision.GetUniqueNameInsideScope(Parameter.FileNode, STR_ExtensionsClass);
			return _NewTargetName;
		}
		public string Name {
			get {
				if (Parameter != null)
					return Parameter.Name;
				else
					return String.Empty;
			}
		}
		public string TypeName {
			get {
				if (Parameter != null)
					return Parameter.MemberType;
				else
					return String.Empty;
			}
		}
		public string TargetName {
			get {
				if (TargetType == null)
					return GetUniqueName();
				else
					return TargetType.Name;
			}
		}
		public string TargetFullName {
			get {
				if (TargetType != null)
					return TargetType.FullName;
				else
					return String.Empty;
			}
		}
		/// <summary>
		/// New targets add an empty full name, so a parameter "x" of type "int" gets the key
		/// "intx".
		/// </summary>
		public string SubmenuIndex { get { return TargetFullName + TypeName + Name; } }
		public bool IsNewTarget { get { return TargetType == null; } }
	}
	public class MakeExtensionMethodItems : CollectionBase {
		public int Add(MakeExtensionMethodItem item) {
			return this.List.Add(item);
		}
		public void Sort() {
			this.InnerList.Sort(new MakeExtensionMethodItemSorter());
		}
		public bool Contains(MakeExtensionMethodItem item) {
			foreach (MakeExtensionMethodItem infoMakeExtensionMethodItem in this) {
				// The object casts force reference comparison of parameter and target, so any
				// overloaded == is not used.
				if (((object)infoMakeExtensionMethodItem.Parameter == (object)item.Parameter) && ((object)infoMakeExtensionMethodItem.TargetType == (object)item.TargetType))
					return true;
			}
			return false;
		}
		public MakeExtensionMethodItem this[int index] { get { return (MakeExtensionMethodItem)this.List[index]; } }
		public MakeExtensionMethodItem this[string targetFullName, string name] {
			get {
				foreach (MakeExtensionMethodItem infoItem in this)
					if ((infoItem.TargetFullName == targetFullName) && (infoItem.TypeName == name))
						return infoItem;
				return default(MakeExtensionMethodItem);
			}
		}
		/// <summary>
		/// Prefers an exact match; otherwise any submenu index that ends with the given text selects
		/// the first such item in list order.
		/// </summary>
		public MakeExtensionMethodItem this[string submenuIndex] {
			get {
				foreach (MakeExtensionMethodItem item in this)
					if (item.SubmenuIndex == submenuIndex)
						return item;
				foreach (MakeExtensionMethodItem item in this)
					if (item.SubmenuIndex.EndsWith(submenuIndex))
						return item;
				return default(MakeExtensionMethodItem);
			}
		}
	}
	public class MakeExtensionMethodItemSorter : IComparer {
		public int Compare(object x, object y) {
			MakeExtensionMethodItem xInfo = x as MakeExtensionMethodItem;
			MakeExtensionMethodItem yInfo = y as MakeExtensionMethodItem;
			// Null entries sort before every item, and two nulls are equal.
			if (xInfo == null)
				if (yInfo == null)
					return 0;
				else return -1;
			else if (yInfo == null)
				return 1;
			// For items without a target type, reading TargetName runs the unique-name lookup on
			// first use.
			if (xInfo.TargetName != yInfo.TargetName)
				return String.Compare(xInfo.TargetName, yInfo.TargetName);
			if (xInfo.TypeName != yInfo.TypeName)
				return String.Compare(xInfo.TypeName, yInfo.TypeName);
			return String.Compare(xInfo.Name, yInfo.Name);
		}
	}
}
