/*
 * Maps Windows Runtime metadata type names to the CLR type names they are projected to, and builds
 * the extra members a Windows Runtime collection type exposes under that projection. One name
 * table, filled in the constructor and only read afterwards, serves both IsProjectedType and
 * ProjectType. GetProjectedMembers takes the first IVector`1 or IMapView`2 among a type's
 * interfaces. It yields list-style or read-only-dictionary-style members built from that
 * interface's generic arguments and drops any whose name the type already uses for a method. It
 * also hands back a predicate that accepts the type's methods matching that interface's methods by
 * name and parameter signature, with generic parameters resolved through a parameter-to-argument
 * table.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.CodeRush.StructuralParser {
	class DefaultLiteMetaTypeProjection : IMetaDataTypeProjection {
		/// <summary>
		/// Keys are Windows Runtime full names and values are CLR full names, both with backtick
		/// arity suffixes such as `1 or `2. Several entries map a name to itself, so such a type
		/// counts as projected while keeping its name.
		/// </summary>
		private Dictionary<string, string> _WinRT2CLR;

		public DefaultLiteMetaTypeProjection() {
			// Dictionary.Add throws on a duplicate key, so every name added below must be unique
			// or construction fails. The default comparer is ordinal and case-sensitive, so
			// lookups must match the metadata name exactly, including the arity suffix.
			_WinRT2CLR = new Dictionary<string, string>();

			// WinRT runtime classes to CLR counterparts
			_WinRT2CLR.Add("Windows.Foundation.Metadata.AttributeUsageAttribute", "System.AttributeUsageAttribute");
			_WinRT2CLR.Add("Windows.Foundation.Metadata.AttributeTargets", "System.AttributeTargets");

			// WinRT structures to CLR counterparts
			_WinRT2CLR.Add("Windows.UI.Color", "Windows.UI.Color");
			_WinRT2CLR.Add("Windows.Foundation.DateTime", "System.DateTimeOffset");
			_WinRT2CLR.Add("Windows.Foundation.EventHandler`1", "System.EventHandler`1");
			_WinRT2CLR.Add("Windows.Foundation.EventRegistrationToken", "System.Runtime.InteropServices.WindowsRuntime.EventRegistrationToken");
			_WinRT2CLR.Add("Windows.Foundation.HResult", "System.Exception");
			_WinRT2CLR.Add("Windows.Foundation.IReference`1", "System.Nullable`1");
			_WinRT2CLR.Add("Windows.Foundation.Point", "Windows.Foundation.Point");
			_WinRT2CLR.Add("Windows.Foundation.Rect", "Windows.Foundation.Rect");
			_WinRT2CLR.Add("Windows.Foundation.Size", "Windows.Foundation.Size");
			_WinRT2CLR.Add("Windows.Foundation.TimeSpan", "System.TimeSpan");
			_WinRT2CLR.Add("Windows.Foundation.Uri", "System.Uri");
			_WinRT2CLR.Add("Windows.Foundation.IClosable", "System.IDisposable");

			// WinRT interfaces to CLR counterparts. 
			// Note that users will never see interfaces as part of a projection.
			// All interfaces are renamed (projected) to CLR counter parts.
			_WinRT2CLR.Add("Windows.Foundation.Collections.IIterable`1", "System.Collections.Generic.IEnumerable`1");
			_WinRT2CLR.Add("Windows.Foundation.Collections.IVector`1", "System.Collections.Generic.IList`1");
			_WinRT2CLR.Add("Windows.Foundation.Collections.IVectorView`1", "System.Collections.Generic.IReadOnlyList`1");
			_WinRT2CLR.Add("Windows.Foundation.Collections.IMap`2", "System.Collections.Generic.IDictionary`2");
			_WinRT2CLR.Add("Windows.Foundation.Collections.IMapView`2", "System.Collections.Generic.IReadOnlyDictionary`2");
			_WinRT2CLR.Add("Windows.Foundation.Collections.IKeyValuePair`2", "System.Collections.Generic.KeyValuePair`2");
			_WinRT2CLR.Add("Windows.UI.Xaml.Input.ICommand", "Windows.UI.Xaml.Input.ICommand");
			_WinRT2CLR.Add("Windows.UI.Xaml.Interop.IBindableIterable", "System.Collections.IEnumerable");
			_WinRT2CLR.Add("Windows.UI.Xaml.Interop.IBindableVector", "System.Collections.IList");
			_WinRT2CLR.Add("Windows.UI.Xaml.Interop.INotifyCollectionChanged", "System.Collections.Specialized.INotifyCollectionChanged");
			_WinRT2CLR.Add("Windows.UI.Xaml.Interop.NotifyCollectionChangedEventHandler", "System.Collections.Specialized.NotifyCollectionChangedEventHandler");
			_WinRT2CLR.Add("Windows.UI.Xaml.Interop.NotifyCollectionChangedEventArgs", "System.Collections.Specialized.NotifyCollectionChangedEventArgs");
			_WinRT2CLR.Add("Windows.UI.Xaml.Interop.NotifyCollectionChangedAction", "System.Collections.Specialized.NotifyCollectionChangedAction");
			_WinRT2CLR.Add("Windows.UI.Xaml.Data.INotifyPropertyChanged", "System.ComponentModel.INotifyPropertyChanged");
			_WinRT2CLR.Add("Windows.UI.Xaml.Data.PropertyChangedEventHandler", "System.ComponentModel.PropertyChangedEventHandler");
			_WinRT2CLR.Add("Windows.UI.Xaml.Data.PropertyChangedEventArgs", "System.ComponentModel.PropertyChangedEventArgs");

			_WinRT2CLR.Add("Windows.UI.Xaml.CornerRadius", "Windows.UI.Xaml.CornerRadius");
			_WinRT2CLR.Add("Windows.UI.Xaml.Duration", "Windows.UI.Xaml.Duration");
			_WinRT2CLR.Add("Windows.UI.Xaml.DurationType", "Windows.UI.Xaml.DurationType");
			_WinRT2CLR.Add("Windows.UI.Xaml.GridLength", "Windows.UI.Xaml.GridLength");
			_WinRT2CLR.Add("Windows.UI.Xaml.GridUnitType", "Windows.UI.Xaml.GridUnitType");
			_WinRT2CLR.Add("Windows.UI.Xaml.Thickness", "Windows.UI.Xaml.Thickness");
			_WinRT2CLR.Add("Windows.UI.Xaml.Interop.TypeName", "System.Type");
			_WinRT2CLR.Add("Windows.UI.Xaml.Controls.Primitives.GeneratorPosition", "Windows.UI.Xaml.Controls.Primitives.GeneratorPosition");
			_WinRT2CLR.Add("Windows.UI.Xaml.Media.Matrix", "Windows.UI.Xaml.Media.Matrix");
			_WinRT2CLR.Add("Windows.UI.Xaml.Media.Animation.KeyTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
			_WinRT2CLR.Add("Windows.UI.Xaml.Media.Animation.RepeatBehavior", "Windows.UI.Xaml.Media.Animation.RepeatBehavior");
			_WinRT2CLR.Add("Windows.UI.Xaml.Media.Animation.RepeatBehaviorType", "Windows.UI.Xaml.Media.Animation.RepeatBehaviorType");
			_WinRT2CLR.Add("Windows.UI.Xaml.Media.Media3D.Matrix3D", "Windows.UI.Xaml.Media.Media3D.Matrix3D");
		}

		/// <summary>
		/// Returns true only when the module name ends with ".winmd", ignoring case; for example
		/// "Windows.Foundation.winmd" is true and "Windows.Foundation.dll" is false. A null module
		/// or an empty name gives false.
		/// </summary>
		private bool IsWinMdModule(IModuleInfo moduleInfo) {
			if (moduleInfo == null)
				return false;
			string moduleName = moduleInfo.Name;
			if (string.IsNullOrEmpty(moduleName))
				return false;
			return moduleName.EndsWith(".winmd", StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// An assembly counts as Windows metadata when its name is exactly "Windows"
		/// (case-sensitive) or when any of its modules is a .winmd file. A null item, a null
		/// assembly, or a null or empty module list gives false.
		/// </summary>
		private bool IsWindowsMdAssembly(IAssemblyItem assemblyItem) {
			if (assemblyItem == null)
				return false;
			IAssemblyInfo assembly = assemblyItem.Assembly;
			if (assembly == null)
				return false;
			if (assembly.Name == "Windows")
				return true;
			if (assembly.Modules != null && assembly.Modules.Length > 0) {
				foreach (IModuleInfo moduleInfo in assembly.Modules) {
					if (IsWinMdModule(moduleInfo))
						return true;
				}
			}
			return false;
		}

		#region IMetaDataTypeProjection Members

		/// <summary>
		/// Both checks must pass: the type's assembly is Windows metadata and its FullName is a
		/// table key. For example, Windows.Foundation.Uri from Windows.winmd gives true, but the
		/// same full name from an ordinary .dll gives false.
		/// </summary>
		public bool IsProjectedType(ITypeInfo typeInfo) {
			if (typeInfo == null)
				return false;
			if (!IsWindowsMdAssembly(typeInfo))
				return false;
			string typeName = typeInfo.FullName;
			if (string.IsNullOrEmpty(typeName))
				return false;
			return _WinRT2CLR.ContainsKey(typeName);
		}

		/// <summary>
		/// Unlike IsProjectedType, this does no assembly check, so any name that matches a key is
		/// translated; for example "Windows.Foundation.IReference`1" becomes "System.Nullable`1".
		/// Unknown, null or empty names return null, not the input, so callers must keep their own
		/// name as the fallback.
		/// </summary>
		public string ProjectType(string fullName) {
			if (string.IsNullOrEmpty(fullName))
				return null;
			string projectedTypeFullName;
			if (_WinRT2CLR.TryGetValue(fullName, out projectedTypeFullName))
				return projectedTypeFullName;
			return null;
		}

		#region Projected Members
		/// <summary>
		/// Pairs each generic parameter of the definition with the argument at the same position in
		/// the constructed type; for IVector`1 with definition parameter T and argument String the
		/// table is {T -&gt; String}. Returns null for a non-generic type, a missing definition,
		/// missing argument arrays or differing counts.
		/// </summary>
		private Dictionary<ITypeInfo, ITypeInfo> GetActivatesTypesTable(ITypeInfo type) {
			if (!type.IsGeneric)
				return null;
			ITypeInfo genericType = type.GenericDefinition;
			if (genericType == null)
				return null;
			if (type == null || genericType == null)
				return null;

			ITypeInfo[] parameters = genericType.GenericArguments;
			ITypeInfo[] actualParameters = type.GenericArguments;

			if (parameters == null || actualParameters == null || parameters.Length != actualParameters.Length)
				return null;
			Dictionary<ITypeInfo, ITypeInfo> table = new Dictionary<ITypeInfo, ITypeInfo>();
			for (int i = 0; i < parameters.Length; i++) {
				table.Add(parameters[i], actualParameters[i]);
			}

			return table;
		}

		/// <summary>
		/// Only the first flag set on the first parameter is checked, in the order In, Out,
		/// ParamArray. A first parameter with none of these matches any second parameter, so plain
		/// vs out gives true while out vs in gives false.
		/// </summary>
		private bool ParameterDirectionsAreEqual(IParameterInfo firstParameter, IParameterInfo secondParameter) {
			if (firstParameter == null || secondParameter == null)
				return false;
			if (firstParameter.IsIn)
				return secondParameter.IsIn;
			else if (firstParameter.IsOut)
				return secondParameter.IsOut;
			else if (firstParameter.IsParamArray)
				return secondParameter.IsParamArray;
			else
				return true;
		}

		/// <summary>
		/// Only the first type is substituted through the table, so callers must pass the
		/// generic-side type (the interface's method parameter) first. The concrete type goes
		/// second.
		/// </summary>
		private bool TypesAreEqual(ITypeInfo firstType, ITypeInfo secondType, Dictionary<ITypeInfo, ITypeInfo> activatedTypesTable) {
			if (firstType == null || secondType == null)
				return false;
			if (activatedTypesTable != null && activatedTypesTable.ContainsKey(firstType))
				firstType = activatedTypesTable[firstType];
			if (firstType == null)
				return false;

			// Array and pointer types match only a type of the same kind and then recurse on both
			// BaseType values. Substitution therefore also applies inside, so T[] with {T ->
			// Int32} matches Int32[].
			if (firstType.IsArray) {
				if (!secondType.IsArray)
					return false;
				return TypesAreEqual(firstType.BaseType, secondType.BaseType, activatedTypesTable);
			}

			if (firstType.IsPointer) {
				if (!secondType.IsPointer)
					return false;
				return TypesAreEqual(firstType.BaseType, secondType.BaseType, activatedTypesTable);
			}

			// Names are compared as exact strings. When both sides have generic argument arrays,
			// the arguments are then compared pairwise. If either array is null the arguments are
			// skipped and the name match alone decides.
			string firstName = firstType.FullyQualifiedName;
			string secondName = secondType.FullyQualifiedName;
			if (firstName != secondName)
				return false;

			ITypeInfo[] firstTypeArgs = firstType.GenericArguments;
			ITypeInfo[] secondTypeArgs = secondType.GenericArguments;
			if (firstTypeArgs != null && secondTypeArgs != null) {
				if (firstTypeArgs.Length != secondTypeArgs.Length)
					return false;
				for (int i = 0; i < firstTypeArgs.Length; i++) {
					if (!TypesAreEqual(firstTypeArgs[i], secondTypeArgs[i], activatedTypesTable))
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Parameter lists match when they have the same length and each position agrees in
		/// direction and type; two empty arrays match. Return types and method names are not
		/// compared here, since callers select candidates by name first.
		/// </summary>
		private bool SignaturesAreEqual(IParameterInfo[] firstParameters, IParameterInfo[] secondParameters, Dictionary<ITypeInfo, ITypeInfo> activatedTypesTable) {
			if (firstParameters == null || secondParameters == null || firstParameters.Length != secondParameters.Length)
				return false;
			for (int i = 0; i < firstParameters.Length; i++) {
				IParameterInfo firstParameter = firstParameters[i];
				IParameterInfo secondParameter = secondParameters[i];
				if (firstParameter == null || secondParameter == null || !ParameterDirectionsAreEqual(firstParameter, secondParameter))
					return false;
				if (!TypesAreEqual(firstParameter.Type, secondParameter.Type, activatedTypesTable))
					return false;
			}
			return true;
		}

		/// <summary>
		/// The check is by name only: any method on the type with the synthesized member's name
		/// counts, whatever its parameters or the member's kind. A type with any method named "Add"
		/// therefore suppresses the synthesized Add.
		/// </summary>
		private bool CheckTypeContainsProjectedMember(ITypeInfo type, ProjectedMember member) {
			if (type == null || member == null)
				return false;
			IMethodInfo[] ms = type.FindAllMethods(delegate(IMethodInfo m) { return m != null && m.Name == member.Name; });
			if (ms == null)
				return false;
			return ms.Length > 0;
		}

		/// <summary>
		/// Gives the same result as IsProjectedMethod, since both forward unchanged to
		/// CheckTypeContainsMethod.
		/// </summary>
		private bool IsProjectedMethodFromBaseInterface(ITypeInfo baseInterface, IMethodInfo method) {
			return CheckTypeContainsMethod(baseInterface, method);
		}

		/// <summary>
		/// Collects the interface's methods with the same name, then compares parameters with the
		/// interface's own generic table. The interface's parameter T is thereby read as its actual
		/// argument, so an interface method M(T) on an instance with argument String matches a
		/// method M(String) on the type. The first signature match returns true.
		/// </summary>
		private bool CheckTypeContainsMethod(ITypeInfo type, IMethodInfo method) {
			if (type == null || method == null)
				return false;
			IMethodInfo[] ms = type.FindAllMethods(delegate(IMethodInfo methodInfo) { return methodInfo != null && methodInfo.Name == method.Name; });
			if (ms == null)
				return false;
			Dictionary<ITypeInfo, ITypeInfo> activatedTypesTable = GetActivatesTypesTable(type);
			foreach (IMethodInfo m in ms) {
				if (SignaturesAreEqual(m.Parameters, method.Parameters, activatedTypesTable))
					return true;
			}
			return false;
		}

		private bool IsProjectedMethod(ITypeInfo baseInterface, IMethodInfo method) {
			return CheckTypeContainsMethod(baseInterface, method);
		}

		/// <summary>
		/// Members that are not IMethodInfo, such as properties or events, never match, so the
		/// projection filter rejects them.
		/// </summary>
		private bool IsProjectedMember(ITypeInfo baseInterface, IMemberInfo member) {
			IMethodInfo method = member as IMethodInfo;
			return method != null && IsProjectedMethod(baseInterface, method);
		}

		/// <summary>
		/// Runs lazily as an iterator: nothing is checked or built until enumeration. It yields
		/// nothing unless the interface has exactly one non-null generic argument. Otherwise it
		/// yields eleven members whose element-typed parts use that argument; for IVector`1 of
		/// String, Add takes item: String and Item returns String.
		/// </summary>
		private IEnumerable<ProjectedMember> GetIListMembers(ITypeInfo iVectorInterface) {
			if (iVectorInterface == null)
				yield break;
			ITypeInfo[] actualParameters = iVectorInterface.GenericArguments;
			if (actualParameters == null || actualParameters.Length != 1)
				yield break;
			ITypeInfo IListTypeParameter = actualParameters[0];
			if (IListTypeParameter == null)
				yield break;

			// Returns the current number of elements in this collection
			yield return new ProjectedMember("Count", ProjectedMemberType.ReadOnlyProperty, new ProjectedMemberTypeReference("System.Int32"));
			// Indicates whether the list is immutable. The certain behavior of this property
			// can differ for various implementations.
			yield return new ProjectedMember("IsReadOnly", ProjectedMemberType.ReadOnlyProperty, new ProjectedMemberTypeReference("System.Boolean"));

			// Adds an item to the end of this list.
			ProjectedMember method1 = new ProjectedMember("Add", ProjectedMemberType.Method);
			method1.AddParameter("item", new ProjectedMemberTypeReference(IListTypeParameter));
			yield return method1;
			// Removes all items from this list.
			yield return new ProjectedMember("Clear", ProjectedMemberType.Method);
			// Returns whether this list contains the specified item.
			ProjectedMember method4 = new ProjectedMember("Contains", ProjectedMemberType.Method, new ProjectedMemberTypeReference("System.Boolean"));
			method4.AddParameter("item", new ProjectedMemberTypeReference(IListTypeParameter));
			yield return method4;
			// Copies the items of this list to the supplied array.
			ProjectedMember method5 = new ProjectedMember("CopyTo", ProjectedMemberType.Method);
			method5.AddParameter("array", new ProjectedMemberTypeReference(IListTypeParameter, true));
			method5.AddParameter("arrayIndex", new ProjectedMemberTypeReference("System.Int32"));
			yield return method5;
			// Removes the first occurrence of the supplied object in this list.
			ProjectedMember method6 = new ProjectedMember("Remove", ProjectedMemberType.Method, new ProjectedMemberTypeReference("System.Boolean"));
			method6.AddParameter("item", new ProjectedMemberTypeReference(IListTypeParameter));
			yield return method6;
			// Gets or sets the item at the specified index.
			ProjectedMember method7 = new ProjectedMember("Item", ProjectedMemberType.ReadWriteProperty, new ProjectedMemberTypeReference(IListTypeParameter));
			method7.AddParameter("index", new ProjectedMemberTypeReference("System.Int32"));
			yield return method7;
			// Returns the index of the specified item.
			ProjectedMember method8 = new ProjectedMember("IndexOf", ProjectedMemberType.Method, new ProjectedMemberTypeReference("System.Int32"));
			method8.AddParameter("item", new ProjectedMemberTypeReference(IListTypeParameter));
			yield return method8;
			// Inserts an item into the list at the specified index.
			ProjectedMember method9 = new ProjectedMember("Insert", ProjectedMemberType.Method);
			method9.AddParameter("index", new ProjectedMemberTypeReference("System.Int32"));
			method9.AddParameter("item", new ProjectedMemberTypeReference(IListTypeParameter));
			yield return method9;
			// Removes an item from the list at the specified index.
			ProjectedMember method10 = new ProjectedMember("RemoveAt", ProjectedMemberType.Method);
			method10.AddParameter("index", new ProjectedMemberTypeReference("System.Int32"));
			yield return method10;
		}

		/// <summary>
		/// Also lazy; yields nothing unless there are exactly two non-null generic arguments, read
		/// as key then value. Otherwise it yields six members: Count, Keys, Values, Item,
		/// ContainsKey and TryGetValue.
		/// </summary>
		private IEnumerable<ProjectedMember> GetIReadOnlyDictionaryMembers(ITypeInfo iMapViewInterface) {
			// iMapViewInterface is IMapView<K,V>
			if (iMapViewInterface == null)
				yield break;
			ITypeInfo[] actualParameters = iMapViewInterface.GenericArguments;
			if (actualParameters == null || actualParameters.Length != 2)
				yield break;
			ITypeInfo IDictionaryKeyTypeParameter = actualParameters[0];
			ITypeInfo IDictionaryValueTypeParameter = actualParameters[1];
			if (IDictionaryKeyTypeParameter == null || IDictionaryValueTypeParameter == null)
				yield break;

			// Returns the number of elements in this collection.
			yield return new ProjectedMember("Count", ProjectedMemberType.ReadOnlyProperty, new ProjectedMemberTypeReference("System.Int32"));
			// Gets an IEnumerable containing all the keys in the map of this interface instance. 
			ProjectedMemberTypeReference iEnumerableKeysType = new ProjectedMemberTypeReference("System.Collections.Generic.IEnumerable");
			iEnumerableKeysType.AddGenericArgument(new ProjectedMemberTypeReference(IDictionaryKeyTypeParameter));
			yield return new ProjectedMember("Keys", ProjectedMemberType.ReadOnlyProperty, iEnumerableKeysType);
			// Gets an IEnumerable containing all the values in the map of this interface instance.
			ProjectedMemberTypeReference iEnumerableValuesType = new ProjectedMemberTypeReference("System.Collections.Generic.IEnumerable");
			iEnumerableValuesType.AddGenericArgument(new ProjectedMemberTypeReference(IDictionaryValueTypeParameter));
			yield return new ProjectedMember("Values", ProjectedMemberType.ReadOnlyProperty, iEnumerableValuesType);

			// Gets the value of the element that has the specified key in the read-only dictionary.
			ProjectedMember method1 = new ProjectedMember("Item", ProjectedMemberType.ReadOnlyProperty, new ProjectedMemberTypeReference(IDictionaryValueTypeParameter));
			method1.AddParameter("key", new ProjectedMemberTypeReference(IDictionaryKeyTypeParameter));
			yield return method1;
			// Determines whether the read-only dictionary contains an element that has the specified key. 
			ProjectedMember method2 = new ProjectedMember("ContainsKey", ProjectedMemberType.Method, new ProjectedMemberTypeReference("System.Boolean"));
			method2.AddParameter("key", new ProjectedMemberTypeReference(IDictionaryKeyTypeParameter));
			yield return method2;
			// Gets the value that is associated with the specified key.
			ProjectedMember method3 = new ProjectedMember("TryGetValue", ProjectedMemberType.Method, new ProjectedMemberTypeReference("System.Boolean"));
			method3.AddParameter("key", new ProjectedMemberTypeReference(IDictionaryKeyTypeParameter));
			// The value parameter is marked Out, so the synthesized signature is TryGetValue(key,
			// out value).
			method3.AddParameter("value", new ProjectedMemberTypeReference(IDictionaryValueTypeParameter), ArgumentDirection.Out);
			yield return method3;
		}

		/// <summary>
		/// The predicate runs only as the result is enumerated, so any checks it makes happen at
		/// enumeration time, not when Filter is called.
		/// </summary>
		private IEnumerable<ProjectedMember> Filter(IEnumerable<ProjectedMember> members, Predicate<ProjectedMember> predicate) {
			foreach (ProjectedMember member in members) {
				if (predicate(member))
					yield return member;
			}
		}

		/// <summary>
		/// The comparison is an exact, case-sensitive match on the full name with its arity suffix,
		/// so IVectorView`1 and IMap`2 are not treated here.
		/// </summary>
		private bool IsProjectedVector(ITypeInfo baseInterface) {
			if (baseInterface == null)
				return false;
			return baseInterface.FullName == "Windows.Foundation.Collections.IVector`1";
		}

		private bool IsProjectedMapView(ITypeInfo baseInterface) {
			if (baseInterface == null)
				return false;
			return baseInterface.FullName == "Windows.Foundation.Collections.IMapView`2";
		}

		private bool IsProjectedBaseInterface(ITypeInfo baseInterface) {
			if (baseInterface == null)
				return false;
			return IsProjectedVector(baseInterface) || IsProjectedMapView(baseInterface);
		}

		/// <summary>
		/// Returns null, with a null filter, for a null type, a type not from Windows metadata, a
		/// null interface list, or no IVector`1 or IMapView`2 among the interfaces. Otherwise the
		/// first such interface in the Interfaces order decides and later ones are ignored.
		/// </summary>
		public IEnumerable<ProjectedMember> GetProjectedMembers(ITypeInfo type, out Predicate<IMemberInfo> projectionFilter) {
			projectionFilter = null;
			if (type == null)
				return null;
			if (!IsWindowsMdAssembly(type))
				return null;
			ITypeInfo[] baseInterfaces = type.Interfaces;
			if (baseInterfaces == null)
				return null;
			IEnumerable<ProjectedMember> members = null;
			foreach (ITypeInfo baseInterface in baseInterfaces) {
				if (IsProjectedBaseInterface(baseInterface)) {
					// The filter is set only after IsProjectedBaseInterface passes, and one of the
					// two branches below always breaks out of the loop. The filter and the members
					// therefore always come from the same interface.
					projectionFilter = delegate(IMemberInfo member) { return IsProjectedMember(baseInterface, member); };
					if (IsProjectedVector(baseInterface)) {
						members = GetIListMembers(baseInterface);
						break;
					}
					else if (IsProjectedMapView(baseInterface)) {
						members = GetIReadOnlyDictionaryMembers(baseInterface);
						break;
					}
				}
			}
			if (members == null)
				return null;
			// Synthesized members whose name the type already uses for a method are dropped. This
			// is checked lazily during enumeration, so if the type declares an Add method the
			// result keeps Count but omits Add.
			return Filter(members, delegate(ProjectedMember member) { return !CheckTypeContainsProjectedMember(type, member); });
		}
		#endregion
		#endregion
	}
}
