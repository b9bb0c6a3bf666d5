using System.Collections.Generic;
using System.Linq;
using DevExpress.ZenmeRix.AssemblyResolver;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.ZenmeRix.MetaData.Signatures;
using DevExpress.CodeRush.StructuralParser.VB;

namespace DevExpress.ZenmeRix.Decompiler {
	/// <summary>
	/// Provides several methods to recalculate elements from binary (MetaData) form to source form
	/// </summary>
	public static class DecompilerHelper {
		#region Inner implementation
		/// <summary>
		/// Attribute marking a reference assembly; ResolveRuntimeScope swaps such an assembly for
		/// its GAC copy before a static constructor is read.
		/// </summary>
		const string STR_ReferenceAssemblyAttribute = "System.Runtime.CompilerServices.ReferenceAssemblyAttribute";
		const string STR_defaultValue = "defaultValue";
		const string STR_SystemObject = "System.Object";
		const string STR_DependencyProperty = "System.Windows.DependencyProperty";
		const string STR_DependencyPropertyKey = "System.Windows.DependencyPropertyKey";
		const string STR_RoutedEvent = "System.Windows.RoutedEvent";
		const string STR_PropertyMetadata = "System.Windows.PropertyMetadata";
		const string STR_UIPropertyMetadata = "System.Windows.UIPropertyMetadata";
		const string STR_FrameworkPropertyMetadata = "System.Windows.FrameworkPropertyMetadata";
		const string STR_Animatable = "System.Windows.Media.Animation.Animatable";
		const string STR_EventManager = "System.Windows.EventManager";
		const string STR_XpfDependencyPropertyManager = "DevExpress.Xpf.Utils.DependencyPropertyManager";
		const string STR_XpfDependencyPropertyHelper = "DevExpress.Xpf.Core.Native.DependencyPropertyHelper";
		
		/// <summary>
		/// Method names recognised as registration calls; each is matched together with the full
		/// name of its declaring type, so a method with the same name on another type is not
		/// mistaken for a registration.
		/// </summary>
		const string STR_AddOwner = "AddOwner";
		const string STR_OverrideMetadata = "OverrideMetadata";
		const string STR_Register = "Register";
		const string STR_RegisterAttached = "RegisterAttached";
		const string STR_RegisterReadOnly = "RegisterReadOnly";
		const string STR_RegisterAttachedReadOnly = "RegisterAttachedReadOnly";
		const string STR_RegisterProperty = "RegisterProperty";
		const string STR_RegisterReadOnlyProperty = "RegisterReadOnlyProperty";
		const string STR_RegisterAttachedProperty = "RegisterAttachedProperty";
		const string STR_RegisterRoutedEvent = "RegisterRoutedEvent";

		static object _SyncObject = new object();

		/// <summary>
		/// Resolves a member reference against the given parent type; yields null when the resolved
		/// member is not a method.
		/// </summary>
		static IMethodInfo GetMethodByMethodRef(IMemberRefInfo methodRef, ITypeInfo parentType) {
			return methodRef.GetMemberInfo(parentType) as IMethodInfo;
		}
		static IFieldInfo GetFieldByFieldRef(IMemberRefInfo fieldRef, ITypeInfo parentType) {
			return fieldRef.GetMemberInfo(parentType) as IFieldInfo;
		}
		/// <summary>
		/// Uses the C# or VB token table to get the language's short form of a full type name; any
		/// other language gets the full name back unchanged.
		/// </summary>
		static string GetSimpleTypeName(ParserLanguageID languageID, string fullName) {
			if (languageID == ParserLanguageID.CSharp)
				return CSharp20Tokens.Instance.GetSimpleTypeName(fullName);
			if(languageID == ParserLanguageID.VisualBasic)
				return VB90Tokens.Instance.GetSimpleTypeName(fullName);
			return fullName;
		}
		/// <summary>
		/// Compares a metadata type with a source type reference, first by resolved full name and
		/// then argument by argument for generic arguments, recursing into nested generics. Generic
		/// arguments are only compared when both sides have an argument list, so a missing list on
		/// either side does not cause a mismatch.
		/// </summary>
		static bool TypesAreEqual(ITypeInfo firstType, ITypeReferenceExpression secondType) {
			if (firstType == null || secondType == null)
				return false;
			if (!MatchTypes(firstType, secondType))
				return false;
			ITypeInfo[] args = firstType.GenericArguments;
			ITypeReferenceExpressionCollection typeArgs = secondType.TypeArguments;
			if (args != null && typeArgs != null) {
				if (args.Length != typeArgs.Count)
					return false;
				for (int i = 0; i < args.Length; i++) {
					if (!TypesAreEqual(args[i], typeArgs[i]))
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Goes through the parser's source tree resolver; returns null when the expression does
		/// not resolve to a type declaration.
		/// </summary>
		static ITypeElement ResolveType(ITypeReferenceExpression type) {
			return ParserServices.SourceTreeResolver.ResolveExpression(type) as ITypeElement;
		}
		#region Match methods
		/// <summary>
		/// Field references carry an IFieldSignature, so for them a matching parent type plus an
		/// equal name is enough; every other reference is treated as a method and compared through
		/// its signature.
		/// </summary>
		static bool MatchMembers(IMemberInfo firstMember, IMemberRefInfo secondMember) {
			if (firstMember == null || secondMember == null)
				return false;
			if(!MemberRefHelper.MatchTypes(firstMember.ParentType, secondMember.Parent as ITypeInfo))
				return false;
			if (secondMember.Signature is IFieldSignature)
				return firstMember.Name == secondMember.Name;
			return MemberRefHelper.MethodCorrespondsToMethodRef(firstMember as IMethodInfo, secondMember);
		}
		/// <summary>
		/// Two null arrays count as equal, but one null and one empty array do not. Parameters are
		/// compared by position, name and type, so the same types under different parameter names
		/// do not match.
		/// </summary>
		static bool MatchParameters(IParameterInfo[] firstParameters, IParameterInfo[] secondParameters) {
			if (firstParameters == null && secondParameters == null)
				return true;
			if (firstParameters == null || secondParameters == null)
				return false;
			if (firstParameters.Length != secondParameters.Length)
				return false;
			for (int i = 0; i < firstParameters.Length; i++) {
				IParameterInfo firstParam = firstParameters[i];
				IParameterInfo secondParam = secondParameters[i];
				if (firstParam.Name != secondParam.Name || !MemberRefHelper.TypesAreEqual(firstParam.Type, secondParam.Type))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Same positional rule as the metadata overload, except that each source parameter's type
		/// reference is resolved before it is compared.
		/// </summary>
		static bool MatchParameters(IParameterInfo[] parameters, IParameterElementCollection elementParameters) {
			if (parameters == null && elementParameters == null)
				return true;
			if (parameters == null || elementParameters == null)
				return false;
			if (parameters.Length != elementParameters.Count)
				return false;
			for (int i = 0; i < parameters.Length; i++) {
				IParameterInfo firstParam = parameters[i];
				IParameterElement secondParam = elementParameters[i];
				if(firstParam.Name != secondParam.Name || !TypesAreEqual(firstParam.Type, secondParam.Type))
					return false;
			}
			return true;
		}
		static bool MatchEvents(IEventInfo firstEvent, IEventInfo secondEvent) {
			if (firstEvent == null || secondEvent == null)
				return false;
			return firstEvent.Name == secondEvent.Name && MemberRefHelper.MatchTypes(firstEvent.ParentType, secondEvent.ParentType);
		}
		/// <summary>
		/// Compares only the name and the declaring type; the event's handler type is not checked.
		/// </summary>
		static bool MatchEvents(IEventInfo eventInfo, IEventElement eventElement) {
			if (eventInfo == null || eventElement == null)
				return false;
			return eventInfo.Name == eventElement.Name && MatchTypes(eventInfo.ParentType, eventElement.ParentType);
		}
		/// <summary>
		/// Indexed properties are told apart by their parameter lists, so an indexer overload only
		/// matches the one with the same parameter names and types.
		/// </summary>
		static bool MatchProperties(IPropertyInfo firstProperty, IPropertyInfo secondProperty) {
			if (firstProperty == null || secondProperty == null)
				return false;
			return firstProperty.Name == secondProperty.Name && MemberRefHelper.MatchTypes(firstProperty.ParentType, secondProperty.ParentType) && MatchParameters(firstProperty.Parameters, secondProperty.Parameters);
		}
		static bool MatchFields(IFieldInfo firstField, IFieldInfo secondField) {
			if (firstField == null || secondField == null)
				return false;
			return firstField.Name == secondField.Name && MemberRefHelper.MatchTypes(firstField.ParentType, secondField.ParentType);
		}
		/// <summary>
		/// Name, declaring type and full signature must all agree, so overloads with the same name
		/// are kept apart.
		/// </summary>
		static bool MatchMethods(IMethodInfo firstMethod, IMethodInfo secondMethod) {
			if (firstMethod == null || secondMethod == null)
				return false;
			return firstMethod.Name == secondMethod.Name && MemberRefHelper.MatchTypes(firstMethod.ParentType, secondMethod.ParentType) && MemberRefHelper.MethodSignaturesAreEqual(firstMethod.Signature, secondMethod.Signature);
		}
		/// <summary>
		/// Resolves the type reference through the parser first; an unresolved reference gives null
		/// and therefore a mismatch.
		/// </summary>
		static bool MatchTypes(ITypeInfo type, ITypeReferenceExpression typeReference) {
			return MatchTypes(type, ResolveType(typeReference));
		}
		/// <summary>
		/// Two assemblies match if they are the same object or share a full name, so two loaded
		/// copies of one assembly still match.
		/// </summary>
		static bool MatchAssemblies(IAssemblyInfo firstAssembly, IAssemblyInfo secondAssembly) {
			if (firstAssembly == null || secondAssembly == null)
				return false;
			if (firstAssembly == secondAssembly)
				return true;
			if (firstAssembly.FullName == secondAssembly.FullName)
				return true;
			return false;
		}
		#endregion
		#region Find methods
		/// <summary>
		/// Linear search that returns the first match; the array must not be null. A null template
		/// method matches nothing, so the result is then null.
		/// </summary>
		static IMetaDataInfo FindMethod(IMethodInfo[] methods, IMethodInfo method) {
			for (int i = 0; i < methods.Length; i++) {
				IMethodInfo currentMethod = methods[i];
				if (MatchMethods(currentMethod, method))
					return currentMethod;
			}
			return null;
		}
		static IMetaDataInfo FindField(IFieldInfo[] fields, IFieldInfo field) {
			for (int i = 0; i < fields.Length; i++) {
				IFieldInfo currentField = fields[i];
				if (MatchFields(currentField, field))
					return currentField;
			}
			return null;
		}
		static IMetaDataInfo FindProperty(IPropertyInfo[] properties, IPropertyInfo property) {
			for (int i = 0; i < properties.Length; i++) {
				IPropertyInfo currentProperty = properties[i];
				if (MatchProperties(currentProperty, property))
					return currentProperty;
			}
			return null;
		}
		static IMetaDataInfo FindEvent(IEventInfo[] events, IEventInfo eventInfo) {
			for (int i = 0; i < events.Length; i++) {
				IEventInfo currentEvent = events[i];
				if (MatchEvents(currentEvent, eventInfo))
					return currentEvent;
			}
			return null;
		}
		/// <summary>
		/// Type elements are looked up directly in the module. For a member, its parent type is
		/// located first and the member is then searched within it. Only methods, fields and
		/// properties are handled; any other member kind, or a member whose parent type is not in
		/// the module, gives null.
		/// </summary>
		static IMetaDataInfo FindInfo(IModuleInfo module, IElement element) {
			if (module == null || element == null)
				return null;
			ITypeElement declaration = element as ITypeElement;
			if (declaration != null)
				return module.FindType(info => MatchTypes(info, declaration));
			ITypeElement parentDeclaration = element.ParentType;
			if (parentDeclaration == null)
				return null;
			ITypeInfo type = module.FindType(info => MatchTypes(info, parentDeclaration));
			if (type == null)
				return null;
			IMethodElement methodDeclaration = element as IMethodElement;
			if (methodDeclaration != null)
				return type.FindMethod(info => MatchMethods(info, methodDeclaration));
			IFieldElement fieldDeclaration = element as IFieldElement;
			if (fieldDeclaration != null)
				return type.FindField(info => MatchFields(info, fieldDeclaration));
			IPropertyElement propertyDeclaration = element as IPropertyElement;
			if (propertyDeclaration != null)
				return type.FindProperty(info => MatchProperties(info, propertyDeclaration));
			return null;
		}
		#endregion
		static LanguageElementCollection DecompileMembers(IMetaDataInfo[] members, DecompilationOptions options, string assemblyPath) {
			LanguageElementCollection result = new LanguageElementCollection();
			if (members == null)
				return result;
			foreach (IMetaDataInfo member in members) {
				LanguageElement element = Decompile(member, options, assemblyPath);
				if (element != null)
					result.Add(element);
			}
			return result;
		}
		static LanguageElement Decompile(IMetaDataInfo elementInfo, DecompilationOptions options, string assemblyPath) {
			DeclarationCache cache;
			return Decompile(elementInfo, options, assemblyPath, out cache);
		}
		static LanguageElement Decompile(IMetaDataInfo elementInfo, DecompilationOptions options, string assemblyPath, out DeclarationCache cache) {
			lock (_SyncObject) {
				InstructionProcessor processor = new InstructionProcessor() {
					UsePDBSymbols = options.UsePDBSymbols,
					DecompileAnonymousMethods = options.DecompileAnonymousMethods,
					EnableNormalization = options.EnableNormalization
				};
				IMethodInfo methodInfo = elementInfo as IMethodInfo;
				cache = processor.Cache;
				if (methodInfo != null)
					return processor.GetMethod(methodInfo, options.Language, assemblyPath);
				IPropertyInfo property = elementInfo as IPropertyInfo;
				if (property != null)
					return processor.GetProperty(property, options.Language, assemblyPath);
				ITypeInfo typeToDecompile = elementInfo as ITypeInfo;
				if (typeToDecompile != null) {
					LanguageElement typeDeclaration = MetaDataHelper.GetTypeDeclaration(typeToDecompile);
					if (typeDeclaration == null)
						return typeDeclaration;
					typeDeclaration.AddNodes(DecompileMembers(typeToDecompile.Fields, options, assemblyPath));
					typeDeclaration.AddNodes(DecompileMembers(typeToDecompile.Methods, options, assemblyPath));
					typeDeclaration.AddNodes(DecompileMembers(typeToDecompile.Properties, options, assemblyPath));
					typeDeclaration.AddNodes(DecompileMembers(typeToDecompile.Events, options, assemblyPath));
					return typeDeclaration;
				}
				return MetaDataHelper.GetLanguageElement(elementInfo);
			}
		}
		/// <summary>
		/// Picks out the type initializer: static, a constructor, and with no parameters.
		/// </summary>
		static bool CheckStaticCtor(IMethodInfo method) {
			return method.IsStatic && method.IsConstructor && method.Parameters.Length == 0;
		}
		/// <summary>
		/// Walks the base type chain and every implemented interface recursively and returns true
		/// as soon as any type's full name is in the list. Example: a class derived from
		/// FrameworkPropertyMetadata matches through its base chain without being named itself. A
		/// null or empty name list always gives false.
		/// </summary>
		static bool IsDescendsFrom(ITypeInfo typeInfo, params string[] descendantNames) {
			if (typeInfo == null || descendantNames == null || descendantNames.Length == 0)
				return false;
			if (descendantNames.Contains(typeInfo.FullName))
				return true;
			if (IsDescendsFrom(typeInfo.BaseType, descendantNames))
				return true;
			ITypeInfo[] ifaces = typeInfo.Interfaces;
			if (ifaces == null)
				return false;
			foreach (ITypeInfo type in ifaces) {
				if (IsDescendsFrom(type, descendantNames))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Each check below requires a declaring type and compares its full name exactly, so a null
		/// method or one without a parent type is never reported as a registration.
		/// </summary>
		static bool IsDependencyRegister(IMethodInfo method) {
			if (method == null || method.ParentType == null)
				return false;
			return method.Name == STR_Register && method.ParentType.FullName == STR_DependencyProperty;
		}
		static bool IsDependencyRegisterAttached(IMethodInfo method) {
			if (method == null || method.ParentType == null)
				return false;
			return method.Name == STR_RegisterAttached && method.ParentType.FullName == STR_DependencyProperty;
		}
		static bool IsDependencyRegisterReadOnly(IMethodInfo method) {
			if (method == null || method.ParentType == null)
				return false;
			return method.Name == STR_RegisterReadOnly && method.ParentType.FullName == STR_DependencyProperty;
		}
		static bool IsDependencyRegisterAttachedReadOnly(IMethodInfo method) {
			if (method == null || method.ParentType == null)
				return false;
			return method.Name == STR_RegisterAttachedReadOnly && method.ParentType.FullName == STR_DependencyProperty;
		}
		static bool IsAnimatableRegisterProperty(IMethodInfo method) {
			if (method == null || method.ParentType == null)
				return false;
			return method.Name == STR_RegisterProperty && method.ParentType.FullName == STR_Animatable;
		}
		static bool IsEventManagerRegisterRoutedEvent(IMethodInfo method) {
			if (method == null || method.ParentType == null)
				return false;
			return method.Name == STR_RegisterRoutedEvent && method.ParentType.FullName == STR_EventManager;
		}
		/// <summary>
		/// Accepts either a resolved method or an unresolved member reference; for a reference the
		/// parent's Name is compared with the constant instead of a full name.
		/// </summary>
		static bool IsXpfDependencyPropertyManagerRegister(IMetaDataInfo method) {
			IMethodInfo methodInfo = method as IMethodInfo;
			if (methodInfo != null && methodInfo.ParentType != null)
				return methodInfo.Name == STR_Register && methodInfo.ParentType.FullName == STR_XpfDependencyPropertyManager;
			IMemberRefInfo methodRef = method as IMemberRefInfo;
			if (methodRef != null && methodRef.Parent != null)
				return methodRef.Name == STR_Register && methodRef.Parent.Name == STR_XpfDependencyPropertyManager;
			return false;
		}
		static bool IsXpfDependencyPropertyManagerRegisterAttached(IMetaDataInfo method) {
			IMethodInfo methodInfo = method as IMethodInfo;
			if (methodInfo != null && methodInfo.ParentType != null)
				return methodInfo.Name == STR_RegisterAttached && methodInfo.ParentType.FullName == STR_XpfDependencyPropertyManager;
			IMemberRefInfo methodRef = method as IMemberRefInfo;
			if (methodRef != null && methodRef.Parent != null)
				return methodRef.Name == STR_RegisterAttached && methodRef.Parent.Name == STR_XpfDependencyPropertyManager;
			return false;
		}
		static bool IsXpfDependencyPropertyHelperRegisterProperty(IMetaDataInfo method) {
			IMethodInfo methodInfo = method as IMethodInfo;
			if (methodInfo != null && methodInfo.ParentType != null)
				return methodInfo.Name == STR_RegisterProperty && methodInfo.ParentType.FullName == STR_XpfDependencyPropertyHelper;
			IMemberRefInfo methodRef = method as IMemberRefInfo;
			if (methodRef != null && methodRef.Parent != null)
				return methodRef.Name == STR_RegisterProperty && methodRef.Parent.Name == STR_XpfDependencyPropertyHelper;
			return false;
		}
		static bool IsXpfDependencyPropertyHelperRegisterAttachedProperty(IMetaDataInfo method) {
			IMethodInfo methodInfo = method as IMethodInfo;
			if (methodInfo != null && methodInfo.ParentType != null)
				return methodInfo.Name == STR_RegisterAttachedProperty && methodInfo.ParentType.FullName == STR_XpfDependencyPropertyHelper;
			IMemberRefInfo methodRef = method as IMemberRefInfo;
			if (methodRef != null && methodRef.Parent != null)
				return methodRef.Name == STR_RegisterAttachedProperty && methodRef.Parent.Name == STR_XpfDependencyPropertyHelper;
			return false;
		}
		static bool IsXpfDependencyPropertyHelperRegisterReadOnlyProperty(IMetaDataInfo method) {
			IMethodInfo methodInfo = method as IMethodInfo;
			if (methodInfo != null && methodInfo.ParentType != null)
				return methodInfo.Name == STR_RegisterReadOnlyProperty && methodInfo.ParentType.FullName == STR_XpfDependencyPropertyHelper;
			IMemberRefInfo methodRef = method as IMemberRefInfo;
			if (methodRef != null && methodRef.Parent != null)
				return methodRef.Name == STR_RegisterReadOnlyProperty && methodRef.Parent.Name == STR_XpfDependencyPropertyHelper;
			return false;
		}
		static bool IsDependencyAddOwner(IMethodInfo method) {
			if (method == null || method.ParentType == null)
				return false;
			return method.Name == STR_AddOwner && method.ParentType.FullName == STR_DependencyProperty;
		}
		static bool IsDependencyOverrideMetadata(IMethodInfo method) {
			if (method == null || method.ParentType == null)
				return false;
			return method.Name == STR_OverrideMetadata && method.ParentType.FullName == STR_DependencyProperty;
		}
		/// <summary>
		/// Treats an assignment as a possible registration only when its left side resolves to a
		/// field of type DependencyProperty, DependencyPropertyKey or RoutedEvent. The field's name
		/// is put out only on success; otherwise it stays empty.
		/// </summary>
		static bool IsPossibleRegistrationAssignment(Assignment assignment, ExtractDependencyArgs args, out string fieldName) {
			fieldName = string.Empty;
			if (assignment == null)
				return false;
			ElementReferenceExpression fieldRef = assignment.LeftSide as ElementReferenceExpression;
			if (fieldRef == null)
				return false;
			IFieldInfo fieldInfo = args.DeclarationCache.GetDeclaration(fieldRef) as IFieldInfo;
			if (fieldInfo == null || fieldInfo.Type == null)
				return false;
			string typeFullName = fieldInfo.Type.FullName;
			if (typeFullName != STR_DependencyProperty && typeFullName != STR_DependencyPropertyKey && typeFullName != STR_RoutedEvent)
				return false;
			fieldName = fieldInfo.Name;
			return true;
		}
		/// <summary>
		/// When the dependency cache already holds an info for this field, that object is returned
		/// as it is and its flags are not touched again. Otherwise a new property info named after
		/// the field is created and its flags are set from the registration kind.
		/// </summary>
		static IDependencyInfo RequestPropInfo(string fieldName, ExtractDependencyArgs args, DependencyRegisterType regType) {
			IDependencyInfo info;
			DependencyCache cache = args.GetDependencyCache();
			if ((cache != null) && cache.TryGetValue(fieldName, out info) && (info != null))
				return info;
			info = new MetaDataDependencyPropertyInfo() {
				PropertyName = args.Intern(fieldName)
			};
			SetDependencyPropertyFlags((IDependencyPropertyInfo)info, regType);
			return info;
		}
		/// <summary>
		/// Routed events are never looked up in the cache; each call creates a new info named after
		/// the field.
		/// </summary>
		static IDependencyInfo RequestEventInfo(string fieldName, ExtractDependencyArgs args, DependencyRegisterType regType) {
			return new MetaDataRoutedEventInfo() {
				EventName = args.Intern(fieldName),
			};
		}
		/// <summary>
		/// Full registrations set every flag so the result does not depend on earlier values.
		/// AddOwner and OverrideMetadata set only their own flag and leave the rest as they were,
		/// because those calls extend a property registered elsewhere. Only the plain read-only
		/// registration marks the info as a property key; the Xpf read-only variant leaves it
		/// false.
		/// </summary>
		static void SetDependencyPropertyFlags(IDependencyPropertyInfo info, DependencyRegisterType regType) {
			switch (regType) {
				case DependencyRegisterType.DependencyRegister:
				case DependencyRegisterType.XpfDependencyRegister:
					info.IsReadonly = false;
					info.IsAttached = false;
					info.IsPropertyKey = false;
					info.IsAnimatable = false;
					info.IsAddOwner = false;
					info.IsOverrideMetadata = false;
					break;
				case DependencyRegisterType.DependencyRegisterAttached:
				case DependencyRegisterType.XpfDependencyRegisterAttached:
					info.IsReadonly = false;
					info.IsAttached = true;
					info.IsPropertyKey = false;
					info.IsAnimatable = false;
					info.IsAddOwner = false;
					info.IsOverrideMetadata = false;
					break;
				case DependencyRegisterType.DependencyRegisterReadOnly:
				case DependencyRegisterType.XpfDependencyRegisterReadOnly:
					info.IsReadonly = true;
					info.IsAttached = false;
					// True only for DependencyRegisterReadOnly; the Xpf read-only kind shares this
					// case but gets false.
					info.IsPropertyKey = regType == DependencyRegisterType.DependencyRegisterReadOnly;
					info.IsAnimatable = false;
					info.IsAddOwner = false;
					info.IsOverrideMetadata = false;
					break;
				case DependencyRegisterType.DependencyRegisterAttachedReadOnly:
					info.IsReadonly = true;
					info.IsAttached = true;
					info.IsPropertyKey = true;
					info.IsAnimatable = false;
					info.IsAddOwner = false;
					info.IsOverrideMetadata = false;
					break;
				case DependencyRegisterType.AnimatableRegisterProperty:
					info.IsReadonly = false;
					info.IsAttached = false;
					info.IsPropertyKey = false;
					info.IsAnimatable = true;
					info.IsAddOwner = false;
					info.IsOverrideMetadata = false;
					break;
				case DependencyRegisterType.DependencyAddOwner:
					info.IsAddOwner = true;
					break;
				case DependencyRegisterType.DependencyOverrideMetadata:
					info.IsOverrideMetadata = true;
					break;
			}
		}
		/// <summary>
		/// Resolves the called method and maps it to a registration kind, returning the info to
		/// fill in. The Xpf checks come first because they also accept unresolved member
		/// references. The later checks need a resolved method, and each returns false when the
		/// cast below gives null. The kind is assigned inside each call argument so the out value
		/// always agrees with the returned info; it stays None when nothing matches.
		/// </summary>
		static IDependencyInfo PrepareMethodReference(string fieldName, MethodReferenceExpression methodRef, ExtractDependencyArgs args, out DependencyRegisterType regType, out IMetaDataInfo methodDeclaration) {
			regType = DependencyRegisterType.None;
			methodDeclaration = (methodRef != null) ? args.DeclarationCache.GetDeclaration(methodRef) as IMetaDataInfo : null;
			if (methodDeclaration == null)
				return null;
			// Register and RegisterAttached on the Xpf property manager are mapped to the standard
			// kinds, so their arguments are read in the standard name, type, owner order.
			if (IsXpfDependencyPropertyManagerRegister(methodDeclaration))
				return RequestPropInfo(fieldName, args, regType = DependencyRegisterType.DependencyRegister);
			if (IsXpfDependencyPropertyManagerRegisterAttached(methodDeclaration))
				return RequestPropInfo(fieldName, args, regType = DependencyRegisterType.DependencyRegisterAttached);
			if (IsXpfDependencyPropertyHelperRegisterProperty(methodDeclaration))
				return RequestPropInfo(fieldName, args, regType = DependencyRegisterType.XpfDependencyRegister);
			if (IsXpfDependencyPropertyHelperRegisterAttachedProperty(methodDeclaration))
				return RequestPropInfo(fieldName, args, regType = DependencyRegisterType.XpfDependencyRegisterAttached);
			if (IsXpfDependencyPropertyHelperRegisterReadOnlyProperty(methodDeclaration))
				return RequestPropInfo(fieldName, args, regType = DependencyRegisterType.XpfDependencyRegisterReadOnly);
			IMethodInfo method = methodDeclaration as IMethodInfo;
			if (IsDependencyRegister(method))
				return RequestPropInfo(fieldName, args, regType = DependencyRegisterType.DependencyRegister);
			if (IsDependencyRegisterAttached(method))
				return RequestPropInfo(fieldName, args, regType = DependencyRegisterType.DependencyRegisterAttached);
			if (IsDependencyRegisterReadOnly(method))
				return RequestPropInfo(fieldName, args, regType = DependencyRegisterType.DependencyRegisterReadOnly);
			if (IsDependencyRegisterAttachedReadOnly(method))
				return RequestPropInfo(fieldName, args, regType = DependencyRegisterType.DependencyRegisterAttachedReadOnly);
			if (IsAnimatableRegisterProperty(method))
				return RequestPropInfo(fieldName, args, regType = DependencyRegisterType.AnimatableRegisterProperty);
			if (IsDependencyAddOwner(method)) {
				// A statement such as FooProperty.OverrideMetadata(...) has no assignment target,
				// so the field name is empty; it then comes from the qualifier, giving
				// "FooProperty" in that example.
				fieldName = string.IsNullOrEmpty(fieldName) ? methodRef.Qualifier.Name : fieldName;
				return RequestPropInfo(fieldName, args, regType = DependencyRegisterType.DependencyAddOwner);
			}
			if (IsDependencyOverrideMetadata(method)) {
				fieldName = string.IsNullOrEmpty(fieldName) ? methodRef.Qualifier.Name : fieldName;
				return RequestPropInfo(fieldName, args, regType = DependencyRegisterType.DependencyOverrideMetadata);
			}
			if (IsEventManagerRegisterRoutedEvent(method))
				return RequestEventInfo(fieldName, args, regType = DependencyRegisterType.EventManagerRegisterRoutedEvent);
			return null;
		}
		/// <summary>
		/// Fills names and types from the call arguments by position. Standard registrations are
		/// read as (name, property type, owner type, ...), Xpf registrations as (name, default
		/// value, ...) with the owner and property types taken from the two generic type arguments,
		/// and AddOwner or OverrideMetadata as (owner type, ...). Arguments are indexed directly,
		/// so each form relies on the call having at least that many arguments. The name is only
		/// filled when it is a literal.
		/// </summary>
		static void PrepareMethodArgs(IMetaDataDependencyPropertyInfo dependencyPropInfo, TypeReferenceExpressionCollection typeArguments, ExpressionCollection arguments, DependencyRegisterType regType, ExtractDependencyArgs args) {
			if (dependencyPropInfo == null)
				return;
			switch (regType) {
				case DependencyRegisterType.DependencyRegister:
				case DependencyRegisterType.DependencyRegisterAttached:
				case DependencyRegisterType.DependencyRegisterReadOnly:
				case DependencyRegisterType.DependencyRegisterAttachedReadOnly:
				case DependencyRegisterType.AnimatableRegisterProperty:
					dependencyPropInfo.RegisteredNameExpression = arguments[0];
					IPrimitiveExpression primitiveExpression = dependencyPropInfo.RegisteredNameExpression as IPrimitiveExpression;
					dependencyPropInfo.RegisteredName = primitiveExpression != null ? primitiveExpression.Value as string : null;
					ITypeOfExpression memberTypeOfExpression = arguments[1] as ITypeOfExpression;
					if (memberTypeOfExpression != null) {
						dependencyPropInfo.MemberType = memberTypeOfExpression.TypeReference;
						dependencyPropInfo.MemberTypeInfo = args.GetDeclaration(dependencyPropInfo.MemberType) as ITypeInfo;
					}
					ITypeOfExpression ownerTypeOfExpression = arguments[2] as ITypeOfExpression;
					if (ownerTypeOfExpression != null) {
						dependencyPropInfo.OwnerType = ownerTypeOfExpression.TypeReference;
						dependencyPropInfo.OwnerTypeInfo = args.GetDeclaration(dependencyPropInfo.OwnerType) as ITypeInfo;
					}
					break;
				case DependencyRegisterType.XpfDependencyRegister:
				case DependencyRegisterType.XpfDependencyRegisterAttached:
				case DependencyRegisterType.XpfDependencyRegisterReadOnly:
					dependencyPropInfo.RegisteredNameExpression = arguments[0];
					primitiveExpression = dependencyPropInfo.RegisteredNameExpression as IPrimitiveExpression;
					dependencyPropInfo.RegisteredName = primitiveExpression != null ? primitiveExpression.Value as string : null;
					// The owner and property types are read only when exactly two generic type
					// arguments are present; with any other count they keep their earlier values.
					if (typeArguments != null && typeArguments.Count == 2) {
						dependencyPropInfo.OwnerType = typeArguments[0];
						dependencyPropInfo.OwnerTypeInfo = args.GetDeclaration(dependencyPropInfo.OwnerType) as ITypeInfo;
						dependencyPropInfo.MemberType = typeArguments[1];
						dependencyPropInfo.MemberTypeInfo = args.GetDeclaration(dependencyPropInfo.MemberType) as ITypeInfo;
					}
					IExpression defaultValueExpression = arguments[1];
					dependencyPropInfo.DefaultValue = defaultValueExpression;
					break;
				case DependencyRegisterType.DependencyAddOwner:
				case DependencyRegisterType.DependencyOverrideMetadata:
					ownerTypeOfExpression = arguments[0] as ITypeOfExpression;
					if (ownerTypeOfExpression != null) {
						dependencyPropInfo.OwnerType = ownerTypeOfExpression.TypeReference;
						dependencyPropInfo.OwnerTypeInfo = args.GetDeclaration(dependencyPropInfo.OwnerType) as ITypeInfo;
					}
					break;
			}
		}
		/// <summary>
		/// Reads RegisterRoutedEvent(name, routing strategy, handler type, owner type): argument 1
		/// is skipped, the handler type becomes MemberType and argument 3 gives the owner.
		/// </summary>
		static void PrepareMethodArgs(IMetaDataRoutedEventInfo routedEventInfo, TypeReferenceExpressionCollection typeArguments, ExpressionCollection arguments, DependencyRegisterType regType, ExtractDependencyArgs args) {
			if (routedEventInfo == null || regType != DependencyRegisterType.EventManagerRegisterRoutedEvent)
				return;
			routedEventInfo.RegisteredNameExpression = arguments[0];
			IPrimitiveExpression primitiveExpression = routedEventInfo.RegisteredNameExpression as IPrimitiveExpression;
			routedEventInfo.RegisteredName = primitiveExpression != null ? primitiveExpression.Value as string : null;
			ITypeOfExpression memberTypeOfExpression = arguments[2] as ITypeOfExpression;
			if (memberTypeOfExpression != null) {
				routedEventInfo.MemberType = memberTypeOfExpression.TypeReference;
				routedEventInfo.MemberTypeInfo = args.GetDeclaration(routedEventInfo.MemberType) as ITypeInfo;
			}
			ITypeOfExpression ownerTypeOfExpression = arguments[3] as ITypeOfExpression;
			if (ownerTypeOfExpression != null) {
				routedEventInfo.OwnerType = ownerTypeOfExpression.TypeReference;
				routedEventInfo.OwnerTypeInfo = args.GetDeclaration(routedEventInfo.OwnerType) as ITypeInfo;
			}
		}
		/// <summary>
		/// Dispatches by casting; only the overload matching the info's kind does any work, because
		/// the other one receives null and returns at once.
		/// </summary>
		static void PrepareMethodArgs(IDependencyInfo info, TypeReferenceExpressionCollection typeArguments, ExpressionCollection arguments, DependencyRegisterType regType, ExtractDependencyArgs args) {
			PrepareMethodArgs(info as IMetaDataDependencyPropertyInfo, typeArguments, arguments, regType, args);
			PrepareMethodArgs(info as IMetaDataRoutedEventInfo, typeArguments, arguments, regType, args);
		}
		/// <summary>
		/// Handles a new ...PropertyMetadata(...) argument: the constructor must belong to
		/// PropertyMetadata or a type derived from it. The first parameter named defaultValue with
		/// type object selects the constructor argument at the same position. Example: new
		/// PropertyMetadata(5) maps its first argument, the expression 5, to DefaultValue.
		/// </summary>
		static void PreparePropertyMetadata(IDependencyPropertyInfo dependencyInfo, Expression argument, DeclarationCache cache) {
			ObjectCreationExpression objectCreation = argument as ObjectCreationExpression;
			if (objectCreation == null || objectCreation.ObjectType == null)
				return;
			IMethodInfo ctor = cache.GetDeclaration(objectCreation) as IMethodInfo;
			if (ctor == null || !IsDescendsFrom(ctor.ParentType, STR_FrameworkPropertyMetadata, STR_UIPropertyMetadata, STR_PropertyMetadata))
				return;
			IParameterInfo[] parameters = ctor.Parameters;
			if (parameters == null)
				return;
			int index = 0;
			foreach (IParameterInfo parameter in parameters) {
				if(parameter.Name == STR_defaultValue && parameter.Type.FullName == STR_SystemObject) {
					dependencyInfo.DefaultValue = objectCreation.Arguments[index];
					break;
				}
				index++;
			}
		}
		/// <summary>
		/// A resolved method and an unresolved member reference are handled by separate overloads;
		/// the cast that fails passes null and that overload returns at once.
		/// </summary>
		static void PreparePropertyMetadata(IDependencyPropertyInfo dependencyInfo, ExpressionCollection arguments, IMetaDataInfo methodInfo, DeclarationCache cache) {
			PreparePropertyMetadata(dependencyInfo, arguments, methodInfo as IMethodInfo, cache);
			PreparePropertyMetadata(dependencyInfo, arguments, methodInfo as IMemberRefInfo, cache);
		}
		/// <summary>
		/// For a member reference only parameter types are known, so a default value is taken
		/// directly only from an object-typed first parameter. A parameter typed exactly
		/// PropertyMetadata sends its argument on for inspection of the metadata object.
		/// </summary>
		static void PreparePropertyMetadata(IDependencyPropertyInfo dependencyInfo, ExpressionCollection arguments, IMemberRefInfo methodInfo, DeclarationCache cache) {
			if (dependencyInfo == null || methodInfo == null)
				return;
			IMethodSignature ctorSignature = methodInfo.Signature as IMethodSignature;
			IParameterSignature[] parameters = ctorSignature != null ? ctorSignature.Parameters : null;
			if (parameters == null)
				return;
			int index = 0;
			foreach (IParameterSignature parameter in parameters) {
				if (parameter.Type == null) {
					index++;
					continue;
				}
				if (parameter.Type.FullName == STR_PropertyMetadata) {
					PreparePropertyMetadata(dependencyInfo, arguments[index], cache);
					break;
				}
				if (parameter.Type.FullName == STR_SystemObject && index == 0) {
					dependencyInfo.DefaultValue = arguments[index];
					break;
				}
				index++;
			}
		}
		/// <summary>
		/// Scans parameters in order and stops at the first useful one. Example: Register(string
		/// name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata) reaches index 3
		/// and inspects arguments[3]. A parameter named defaultValue, or any object-typed
		/// parameter, instead gives the default value directly. Parameters without a type still
		/// advance the index, so positions stay aligned with the arguments.
		/// </summary>
		static void PreparePropertyMetadata(IDependencyPropertyInfo dependencyInfo, ExpressionCollection arguments, IMethodInfo methodInfo, DeclarationCache cache) {
			if (dependencyInfo == null || methodInfo == null)
				return;
			IParameterInfo[] parameters = methodInfo.Parameters;
			if (parameters == null)
				return;
			int index = 0;
			foreach (IParameterInfo parameter in parameters) {
				if (parameter.Type == null) {
					index++;
					continue;
				}
				if (parameter.Type.FullName == STR_PropertyMetadata) {
					PreparePropertyMetadata(dependencyInfo, arguments[index], cache);
					break;
				}
				if (parameter.Name == STR_defaultValue || parameter.Type.FullName == STR_SystemObject) {
					dependencyInfo.DefaultValue = arguments[index];
					break;
				}
				index++;
			}
		}
		static void PrepareEventMetadata(IRoutedEventInfo dependencyInfo, ExpressionCollection arguments, IMetaDataInfo method, DeclarationCache cache) {
		}
		/// <summary>
		/// Routes the arguments to the property or the event handler by the info's runtime type and
		/// passes the declaration cache from the extraction arguments.
		/// </summary>
		static void PrepareDependencyMetadata(IDependencyInfo dependencyInfo, ExpressionCollection arguments, IMetaDataInfo method, ExtractDependencyArgs args) {
			PreparePropertyMetadata(dependencyInfo as IDependencyPropertyInfo, arguments, method, args.DeclarationCache);
			PrepareEventMetadata(dependencyInfo as IRoutedEventInfo, arguments, method, args.DeclarationCache);
		}
		/// <summary>
		/// For calls such as Other.FooProperty.AddOwner(typeof(X)), the qualifier is a field whose
		/// own registration lives in its declaring type. That registration is looked up recursively
		/// and its flags, names, types and default value are copied. This runs before
		/// PrepareMethodArgs, so the owner type from the AddOwner or OverrideMetadata argument then
		/// replaces the copied owner. Qualifiers that are not fields, such as the
		/// DependencyProperty type in Register calls, leave the info untouched.
		/// </summary>
		static void MergeRelatedDependencyInfoIfNeed(IDependencyInfo info, MethodReferenceExpression methodRef, DependencyRegisterType regType, ExtractDependencyArgs args) {
			IMetaDataDependencyPropertyInfo metaInfo = info as IMetaDataDependencyPropertyInfo;
			if (metaInfo == null || methodRef.Qualifier == null)
				return;
			IFieldInfo fieldInfo = args.DeclarationCache.GetDeclaration(methodRef.Qualifier) as IFieldInfo;
			if (fieldInfo == null)
				return;
			IMetaDataDependencyPropertyInfo relatedInfo = GetDependencyInfo(fieldInfo.ParentType, fieldInfo.Name) as IMetaDataDependencyPropertyInfo;
			if (relatedInfo == null)
				return;
			metaInfo.IsAttached = relatedInfo.IsAttached;
			metaInfo.IsReadonly = relatedInfo.IsReadonly;
			metaInfo.IsPropertyKey = relatedInfo.IsPropertyKey;
			metaInfo.IsAnimatable = relatedInfo.IsAnimatable;
			metaInfo.RegisteredName = relatedInfo.RegisteredName;
			metaInfo.RegisteredNameExpression = relatedInfo.RegisteredNameExpression;
			metaInfo.DefaultValue = relatedInfo.DefaultValue;
			metaInfo.MemberType = relatedInfo.MemberType;
			metaInfo.MemberTypeInfo = relatedInfo.MemberTypeInfo;
			metaInfo.OwnerType = relatedInfo.OwnerType;
			metaInfo.OwnerTypeInfo = relatedInfo.OwnerTypeInfo;
			if (regType == DependencyRegisterType.DependencyAddOwner)
				metaInfo.IsAddOwner = true;
			if (regType == DependencyRegisterType.DependencyOverrideMetadata)
				metaInfo.IsOverrideMetadata = true;
		}
		/// <summary>
		/// Accepts both statement and expression call forms. Returns true for any non-null call,
		/// even when it is not a registration, so callers must also check that the info is not
		/// null. The order of the steps matters: resolve the kind, merge a related registration,
		/// read the arguments, then read the metadata, so that later steps can overwrite what
		/// earlier ones copied.
		/// </summary>
		static bool PrepareRegistrationMethodCall(string fieldName, LanguageElement methodCall, ExtractDependencyArgs args, out IDependencyInfo dependencyInfo) {
			dependencyInfo = null;
			if (methodCall == null)
				return false;
			ExpressionCollection arguments = null;
			TypeReferenceExpressionCollection typeArguments = null;
			MethodReferenceExpression methodRef = null;
			if (methodCall is MethodCall) {
				methodRef = ((MethodCall)methodCall).Qualifier as MethodReferenceExpression;
				arguments = ((MethodCall)methodCall).Arguments;
				typeArguments = ((MethodCall)methodCall).TypeArguments;
			}else if (methodCall is MethodCallExpression) {
				methodRef = ((MethodCallExpression)methodCall).Qualifier as MethodReferenceExpression;
				arguments = ((MethodCallExpression)methodCall).Arguments;
				typeArguments = ((MethodCallExpression)methodCall).TypeArguments;
			}
			IMetaDataInfo methodDeclaration;
			DependencyRegisterType regType;
			dependencyInfo = PrepareMethodReference(fieldName, methodRef, args, out regType, out methodDeclaration);
			MergeRelatedDependencyInfoIfNeed(dependencyInfo, methodRef, regType, args);
			PrepareMethodArgs(dependencyInfo, typeArguments, arguments, regType, args);
			PrepareDependencyMetadata(dependencyInfo, arguments, methodDeclaration, args);
			// Keeps the call as the info's expression when the call node is an Expression.
			if (dependencyInfo != null)
				dependencyInfo.Expression = methodCall as Expression;
			return true;
		}
		/// <summary>
		/// Handles the read-only pattern FooProperty = FooPropertyKey.DependencyProperty. The
		/// qualifier must be a DependencyPropertyKey field whose own registration in the same type
		/// is flagged as a property key. A new info is built for the public field by copying that
		/// registration, with IsPropertyKey cleared because the new field holds the property rather
		/// than the key.
		/// </summary>
		static bool PrepareDependencyKeyReference(string fieldName, ElementReferenceExpression reference, ExtractDependencyArgs args, out IDependencyInfo dependencyInfo) {
			dependencyInfo = null;
			if (reference == null || reference.Qualifier == null)
				return false;
			IFieldInfo fieldInfo = args.DeclarationCache.GetDeclaration(reference.Qualifier) as IFieldInfo;
			if (fieldInfo == null || fieldInfo.Type == null || fieldInfo.Type.FullName != STR_DependencyPropertyKey)
				return false;
			IMetaDataDependencyPropertyInfo baseInfo = GetDependencyInfo(args.TypeInfo, reference.Qualifier.Name) as IMetaDataDependencyPropertyInfo;
			if (baseInfo == null || !baseInfo.IsPropertyKey)
				return false;
			dependencyInfo = new MetaDataDependencyPropertyInfo() {
				Expression = reference,
				PropertyName = args.Intern(fieldName),
				RegisteredName = baseInfo.RegisteredName,
				RegisteredNameExpression = baseInfo.RegisteredNameExpression,
				IsAttached = baseInfo.IsAttached,
				IsReadonly = baseInfo.IsReadonly,
				IsPropertyKey = false,
				MemberType = baseInfo.MemberType,
				MemberTypeInfo = baseInfo.MemberTypeInfo,
				OwnerType = baseInfo.OwnerType,
				OwnerTypeInfo = baseInfo.OwnerTypeInfo,
				DefaultValue = baseInfo.DefaultValue,
			};
			return true;
		}
		/// <summary>
		/// Tries the right side first as a registration call and then as a property-key reference;
		/// only a non-null info counts as success.
		/// </summary>
		static bool PrepareRegistrationAssignment(string fieldName, Assignment assignment, ExtractDependencyArgs args, out IDependencyInfo dependencyInfo) {
			dependencyInfo = null;
			if (assignment == null)
				return false;
			if (PrepareRegistrationMethodCall(fieldName, assignment.Expression, args, out dependencyInfo) && dependencyInfo != null)
				return true;
			if (PrepareDependencyKeyReference(fieldName, assignment.Expression as ElementReferenceExpression, args, out dependencyInfo) && dependencyInfo != null)
				return true;
			return false;
		}
		static IEnumerable<IDependencyInfo> ExtractDependencyRegistrationInfo(ExtractDependencyArgs args) {
			if (args.CtorElement == null)
				yield break;
			foreach (IElement element in args.CtorElement.Nodes) {
				string fieldName = string.Empty;
				Assignment assignment = element as Assignment;
				IDependencyInfo dependencyInfo;
				if (assignment != null && IsPossibleRegistrationAssignment(assignment, args, out fieldName)) {
					if (!PrepareRegistrationAssignment(fieldName, assignment, args, out dependencyInfo) || dependencyInfo == null)
						continue;
					yield return dependencyInfo;
					continue;
				}
				MethodCall methodCall = element as MethodCall;
				if (methodCall == null || methodCall.Qualifier == null)
					continue;
				if (!PrepareRegistrationMethodCall(fieldName, methodCall, args, out dependencyInfo) || dependencyInfo == null)
					continue;
				yield return dependencyInfo;
			}
		}
		/// <summary>
		/// Returns true only when the scope's assembly carries ReferenceAssemblyAttribute and a GAC
		/// path was looked up; runtimeScope then points at the scope loaded from that path. In
		/// every other case the output stays equal to the input scope, so callers can use it
		/// whatever the result.
		/// </summary>
		public static bool ResolveRuntimeScope(IMetaDataScope currentScope, out IMetaDataScope runtimeScope) {
			runtimeScope = currentScope;
			if (currentScope == null)
				return false;
			IAssemblyInfo assembly = currentScope.Assembly;
			if (assembly == null || !assembly.IsDefined(STR_ReferenceAssemblyAttribute, false))
				return false;
			string path = Resolver.FindAssemblyInGac(assembly.FullName);
			runtimeScope = ScopeManager.FromFile(path);
			return true;
		}
		/// <summary>
		/// Finds the static constructor of the type from the runtime assembly when the type came
		/// from a reference assembly, looking it up there by full name. Otherwise the type itself
		/// is used. Gives null when the type is not a scope item or cannot be found.
		/// </summary>
		static IMethodInfo GetRuntimeConstructor(ExtractDependencyArgs args) {
			IMetaDataScopeItem item = args.TypeInfo as IMetaDataScopeItem;
			if (item == null)
				return null;
			IMetaDataScope runtimeScope;
			bool isRuntime = ResolveRuntimeScope(item.Scope, out runtimeScope);
			if (runtimeScope == null)
				return null;
			ITypeInfo runtimeTypeInfo = isRuntime ? runtimeScope.FindType(args.TypeInfo.FullName) : args.TypeInfo;
			if (runtimeTypeInfo == null)
				return null;
			return runtimeTypeInfo.FindMethod(CheckStaticCtor);
		}
		static IEnumerable<IDependencyInfo> GetDependencyInfoInternal(ExtractDependencyArgs args) {
			if (args.TypeInfo == null || !args.TypeInfo.HasDependencyMembers)
				yield break;
			IMethodInfo ctor = GetRuntimeConstructor(args);
			if (ctor == null || ctor.Instructions == null || ctor.Instructions.Count == 0)
				yield break;
			DecompilationOptions options = new DecompilationOptions() {
				DecompileAnonymousMethods = false,
				EnableNormalization = false,
			};
			args.CtorElement = Decompile(ctor, options, string.Empty, out args.DeclarationCache) as Method;
			if (args.CtorElement == null)
				yield break;
			foreach (IDependencyInfo info in ExtractDependencyRegistrationInfo(args))
				yield return info;
		}
		#endregion Inner implementation

		#region public API
		/// <summary>
		/// Matches the specified infos
		/// </summary>
		/// <param name="firstInfo">The first info.</param>
		/// <param name="secondInfo">The second info.</param>
		/// <returns></returns>
		public static bool MatchInfos(IMetaDataInfo firstInfo, IMetaDataInfo secondInfo) {
			// The reference check also makes two nulls match. Otherwise the second item's kind
			// decides the comparison, and the first is cast to the same kind; a first item of
			// another kind casts to null and gives false.
			if (firstInfo == secondInfo)
				return true;
			IAssemblyInfo assemblySecond = secondInfo as IAssemblyInfo;
			if (assemblySecond != null)
				return MatchAssemblies(firstInfo as IAssemblyInfo, assemblySecond);
			ITypeInfo typeSecond = secondInfo as ITypeInfo;
			if (typeSecond != null)
				return MemberRefHelper.MatchTypes(firstInfo as ITypeInfo, typeSecond);
			IMethodInfo methodSecond = secondInfo as IMethodInfo;
			if (methodSecond != null)
				return MatchMethods(firstInfo as IMethodInfo, methodSecond);
			IEventInfo eventSecond = secondInfo as IEventInfo;
			if (eventSecond != null)
				return MatchEvents(firstInfo as IEventInfo, eventSecond);
			IFieldInfo fieldSecond = secondInfo as IFieldInfo;
			if (fieldSecond != null)
				return MatchFields(firstInfo as IFieldInfo, fieldSecond);
			IPropertyInfo propertySecond = secondInfo as IPropertyInfo;
			if (propertySecond != null)
				return MatchProperties(firstInfo as IPropertyInfo, propertySecond);
			IMemberRefInfo methodRefSecond = secondInfo as IMemberRefInfo;
			if (methodRefSecond != null)
				return MatchMembers(firstInfo as IMemberInfo, methodRefSecond);
			return false;
		}
		/// <summary>
		/// Matches the info and element.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <param name="element">The element.</param>
		/// <returns></returns>
		public static bool MatchInfoAndElement(IMetaDataInfo info, IElement element) {
			// Dispatches on the metadata kind and casts the element to the matching kind; a field
			// also matches an enum member element with the same name and parent type.
			ITypeInfo type = info as ITypeInfo;
			if (type != null)
				return MatchTypes(type, element as ITypeElement);
			IMethodInfo method = info as IMethodInfo;
			if (method != null)
				return MatchMethods(method, element as IMethodElement);
			IEventInfo eventInfo = info as IEventInfo;
			if (eventInfo != null)
				return MatchEvents(eventInfo, element as IEventElement);
			IFieldInfo field = info as IFieldInfo;
			if (field != null)
				return MatchFields(field, element as IFieldElement) || MatchEnums(field, element as IEnumElement);
			IPropertyInfo property = info as IPropertyInfo;
			if (property != null)
				return MatchProperties(property, element as IPropertyElement);
			return false;
		}
		/// <summary>
		/// Finds the member in the type using specified member as a template
		/// </summary>
		/// <param name="memberInfo">The member info.</param>
		/// <param name="typeInfo">The type info.</param>
		/// <returns></returns>
		public static IMetaDataInfo FindMemberInType(IMemberInfo memberInfo, ITypeInfo typeInfo) {
			// Tries events, fields, properties and methods in turn; only the kind that matches the
			// template can succeed, since the other casts pass null. All four member arrays of the
			// type are read, so none may be null. When nothing matches, the template member itself
			// is returned, not null.
			IMetaDataInfo result = FindEvent(typeInfo.Events, memberInfo as IEventInfo);
			if (result != null)
				return result;
			result = FindField(typeInfo.Fields, memberInfo as IFieldInfo);
			if (result != null)
				return result;
			result = FindProperty(typeInfo.Properties, memberInfo as IPropertyInfo);
			if(result != null)
				return result;
			result= FindMethod(typeInfo.Methods, memberInfo as IMethodInfo);
			if(result != null)
				return result;
			return memberInfo;
		}
		/// <summary>
		/// Matches the specified property.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <param name="propertyElement">The property element.</param>
		/// <returns></returns>
		public static bool MatchProperties(IPropertyInfo property, IPropertyElement propertyElement) {
			// Matches a metadata property against a source property by name, declaring type and
			// indexer parameters.
			if (property == null || propertyElement == null)
				return false;
			return property.Name == propertyElement.Name && MatchTypes(property.ParentType, propertyElement.ParentType) && MatchParameters(property.Parameters, propertyElement.Parameters);
		}
		/// <summary>
		/// Matches the specified field.
		/// </summary>
		/// <param name="field">The field.</param>
		/// <param name="fieldElement">The field element.</param>
		/// <returns></returns>
		public static bool MatchFields(IFieldInfo field, IFieldElement fieldElement) {
			if (field == null || fieldElement == null)
				return false;
			return field.Name == fieldElement.Name && MatchTypes(field.ParentType, fieldElement.ParentType);
		}
		/// <summary>
		/// Matches the specified field.
		/// </summary>
		/// <param name="field">The field.</param>
		/// <param name="enumElement">The enum element.</param>
		/// <returns></returns>
		public static bool MatchEnums(IFieldInfo field, IEnumElement enumElement) {
			if (field == null || enumElement == null)
				return false;
			return field.Name == enumElement.Name && MatchTypes(field.ParentType, enumElement.ParentType);
		}
		/// <summary>
		/// Matches the specified method.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <param name="methodElement">The method element.</param>
		/// <returns></returns>
		public static bool MatchMethods(IMethodInfo method, IMethodElement methodElement) {
			// Source constructors carry the type name, while metadata uses ".ctor" or ".cctor".
			// Example: a static constructor of class Foo is compared as ".cctor", an instance
			// constructor as ".ctor".
			if (method == null || methodElement == null)
				return false;
			string name = methodElement.Name;
			if(methodElement.IsConstructor)
				name = methodElement.IsStatic ? ".cctor" : ".ctor";
			return method.Name == name && MatchTypes(method.ParentType, methodElement.ParentType) && MatchParameters(method.Parameters, methodElement.Parameters);
		}
		/// <summary>
		/// Matches the specified type.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="typeElement">The type element.</param>
		/// <returns></returns>
		public static bool MatchTypes(ITypeInfo type, ITypeElement typeElement) {
			// Open type parameters are compared by name only. A constructed generic such as
			// List<int> is replaced by its generic definition before the full names are compared,
			// so every constructed form matches the source declaration.
			if (type == null || typeElement == null)
				return false;
			if (type.IsGenericParameter && typeElement.IsTypeParameter)
				return type.Name == typeElement.Name;
			if (type.IsGeneric && type.GenericDefinition != null)
				type = type.GenericDefinition;
			return type.FullName == typeElement.FullName;
		}
		/// <summary>
		/// Resolves the type.
		/// </summary>
		/// <param name="type">The type should be resolved</param>
		/// <returns></returns>
		public static ITypeInfo ResolveType(ITypeInfo type) {
			// Returns null for a null type, otherwise the type's own Resolve result.
			if (type == null)
				return null;
			return type.Resolve();
		}
		/// <summary>
		/// Decompiles the element (method, property, class) to an MCB language element
		/// </summary>
		/// <param name="element">An element.</param>
		/// <returns></returns>
		public static IElement DecompileElement(IElement element) {
			return DecompileElement(element, null);
		}
		/// <summary>
		/// Decompiles the element using the given cache
		/// </summary>
		/// <param name="element"></param>
		/// <param name="cache"></param>
		/// <returns></returns>
		public static IElement DecompileElement(IElement element, DecompilerCache cache) {
			// Elements without an assembly file path give null. Resolving reference assemblies is
			// switched on only while a scope is loaded and the earlier setting is restored in the
			// finally block, even when an exception is thrown. A null scope is cached as well, so
			// later calls for the same path return null without loading again. The result is given
			// the source element's parent so it sits in the same place in the tree.
			if (element == null)
				return null;
			element = element.GetGenericTemplateIfNeeded();
			string assemblyPath = element.GetAssemblyFilePath();
			if (string.IsNullOrEmpty(assemblyPath))
				return null;
			bool prevResolverReferenceAssembly = AssemblyResolver.Instance.ResolveReferenceAssembly;
			try {
				IMetaDataScope scope = null;
				if (cache == null || !cache.Contains(assemblyPath)) {
					AssemblyResolver.Instance.ResolveReferenceAssembly = true;
					scope = AssemblyResolver.Instance.LoadScopeFromFile(assemblyPath);
					if (cache != null) {
						cache.Add(assemblyPath, scope);
					}
				} else {
					scope = cache[assemblyPath];
				}
				if (scope == null)
					return null;
				// The scope is fully loaded before the search, so the lookup sees every type in
				// the module.
				scope.ForceLoad();
				IMetaDataInfo info = FindInfo(scope.Module, element);
				if (info == null)
					return null;
				LanguageElement result = Decompile(info, DecompilationOptions.Default, assemblyPath);
				if (result == null)
					return null;
				IElement liteElement = new LiteConverter().ConvertElement(result);
				if (liteElement == null)
					return null;
				IElementModifier elementModifier = liteElement as IElementModifier;
				if (elementModifier != null)
					elementModifier.SetParent(element.Parent);
				return liteElement;
			}
			finally {
				AssemblyResolver.Instance.ResolveReferenceAssembly = prevResolverReferenceAssembly;
			}
		}
		/// <summary>
		/// Finds the dependency info using specified type info and dependency name.
		/// </summary>
		/// <param name="typeInfo">The type info.</param>
		/// <param name="dependencyName">Name of the dependency.</param>
		/// <returns></returns>
		public static IDependencyInfo GetDependencyInfo(ITypeInfo typeInfo, string dependencyName) {
			// Same as the overload below, with the declaration cache thrown away.
			DeclarationCache cache = null;
			return GetDependencyInfo(typeInfo, dependencyName, out cache);
		}
		/// <summary>
		/// Returns the collection of ddependency infos for a specified component.
		/// </summary>
		/// <param name="typeInfo">The component type info.</param>
		/// <returns></returns>
		public static IEnumerable<IDependencyInfo> GetDependencyInfos(ITypeInfo typeInfo) {
			ExtractDependencyArgs args = new ExtractDependencyArgs() {
				TypeInfo = typeInfo
			};
			DependencyCache cache = null;
			if (ExtractDependencyArgs.HasGlobalCache) {
				cache = args.GetDependencyCache();
			}
			if (cache == null) {
				IEnumerable<IDependencyInfo> dependencyInfos = GetDependencyInfoInternal(args);
				if (ExtractDependencyArgs.HasGlobalCache) {
					args.PutInfosToCache(dependencyInfos);
					cache = args.GetDependencyCache();
				} else {
					return dependencyInfos.ToList();
				}
			}
			// Without global caching the infos are enumerated and returned above; here they come
			// from the global cache.
			return cache != null ? cache.Values.ToList() : null;
		}
		/// <summary>
		/// Finds the dependency info using specified type info and dependency name and gets the declaration cache
		/// </summary>
		/// <param name="typeInfo"></param>
		/// <param name="dependencyName"></param>
		/// <param name="declarationCache"></param>
		/// <returns></returns>
		public static IDependencyInfo GetDependencyInfo(ITypeInfo typeInfo, string dependencyName, out DeclarationCache declarationCache) {
			// With global caching, a found entry is returned at once; when the type has a cache
			// but no entry for this name, null is returned without scanning again. Without
			// caching, the enumeration stops at the first info whose Name equals the requested
			// name. The declaration cache is read inside the loop because the lazy scan sets it
			// only once enumeration has begun.
			declarationCache = null;
			ExtractDependencyArgs args = new ExtractDependencyArgs() {
				TypeInfo = typeInfo,
				DependencyName = dependencyName
			};
			if (ExtractDependencyArgs.HasGlobalCache) {
				DependencyCache cache;
				IDependencyInfo info = args.GetCachedDependencyInfo(out cache);
				if (info != null)
					return info;
				if (cache != null)
					return null;
			}
			IEnumerable<IDependencyInfo> dependencyInfos = GetDependencyInfoInternal(args);
			if (ExtractDependencyArgs.HasGlobalCache) {
				args.PutInfosToCache(dependencyInfos);
				return args.GetCachedDependencyInfo();
			} else {
				foreach (IDependencyInfo dependencyInfo in dependencyInfos) {
					if (dependencyInfo.Name != dependencyName)
						continue;
					declarationCache = args.DeclarationCache;
					return dependencyInfo;
				}
			}
			return null;
		}
		/// <summary>
		/// Initializes the global caching mode.
		/// Optimizes extracting the dependency registration info.
		/// </summary>
		public static void InitCaching() {
			// Switches on global caching; the dependency lookups above check HasGlobalCache to
			// decide whether to use it.
			ExtractDependencyArgs.InitCaching();
		}
		/// <summary>
		/// Stops the global caching mode
		/// Optimizes extracting the dependency registration info.
		/// </summary>
		public static void StopCaching() {
			// Switches global caching off; the lookups above then scan the static constructor
			// again on each call.
			ExtractDependencyArgs.StopCaching();
		}
		#endregion public API
	}
}
