using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.CodeDom.Compiler;

using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// Encapsulates the metadata for a module.
	/// </summary>
	internal class ModuleInfo : AssemblyItem, IModuleInfo {
		const string
			#region Constants
			STR_StructLayoutAttribute = "System.Runtime.InteropServices.StructLayoutAttribute",
			STR_LayoutKind = "System.Runtime.InteropServices.LayoutKind",
			STR_SystemRuntimeInteropServicesCharSet = "System.Runtime.InteropServices.CharSet",
			STR_SystemRuntimeInteropServicesCallingConvention = "System.Runtime.InteropServices.CallingConvention",
			STR_Size = "Size",
			STR_Pack = "Pack",
			STR_PreserveSig = "PreserveSig",
			STR_SetLastError = "SetLastError",
			STR_EntryPoint = "EntryPoint",
			STR_ExactSpelling = "ExactSpelling",
			STR_CharSet = "CharSet",
			STR_CallingConvention = "CallingConvention";
			#endregion
		private MetaDataModuleRow m_Row;

		private AssemblyReferenceInfo[] m_AssemblyReferences;
		private ModuleReferenceInfo[] m_ModuleReferences;
		private FieldInfo[] m_GlobalFields;
		private PropertyInfo[] m_GlobalProperties;
		private MethodInfo[] m_GlobalMethods;
		private TypeInfo[] m_TypeDefs;
		private TypeInfo[] m_TypeRefs;
		private CustomAttributeInfo[] m_CustomAttributes;
		private MetaDataImplMapRow[] m_ImplMapRows;
		private MetaDataClassLayoutRow[] m_ClassLayoutRows;

		private Hashtable _TypeInfoHash;

		//------------------------------------------------------------------------
		//								Constructors
		//------------------------------------------------------------------------
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the ModuleInfo class with the specified token.
		/// </summary>
		/// <param name="scope">The <see cref="MetaDataScope"/> where the module metadata was loaded from.</param>
		/// <param name="token">The metadata token of the module.</param>
		/// <param name="assembly">The parent <see cref="AssemblyInfo"/> instance.</param>
		public ModuleInfo(MetaDataScope scope, uint token, AssemblyInfo assembly) :
			base(scope, token, assembly) {
			// The row found by the token is cast to the module row type, and its ParentInfo is
			// pointed back at this instance.
			this.m_Row = (MetaDataModuleRow)this.Scope.FindRowByToken(this.Token);
			this.m_Row.ParentInfo = this;
		}
		#endregion
		//------------------------------------------------------------------------
		//								Internal methods
		//------------------------------------------------------------------------
		#region Private
		private void LoadAssemblyReferences() {
			uint[] refs = this.m_Row.AssemblyReferences;
			int count = refs.Length;
			this.m_AssemblyReferences = new AssemblyReferenceInfo[count];
			for (int i = 0; i < count; i++)
				this.m_AssemblyReferences[i] = new AssemblyReferenceInfo( this.Scope, refs[i], this);
		}
		private void LoadModuleReferences() {
			uint[] refs = this.m_Row.ModuleReferences;
			int count = refs.Length;
			this.m_ModuleReferences = new ModuleReferenceInfo[count];
			for (int i = 0; i < count; i++)
				this.m_ModuleReferences[i] = new ModuleReferenceInfo(this.Scope, refs[i], this);
		}
		private void LoadGlobalFields() {
			// Every non-public visibility is switched on so that the global type, which isn't
			// public, can still be matched. The type is found by its name "<Module>".
			TypeMatchOptions options = new TypeMatchOptions();
			options.Private = true;
			options.Assembly = true;
			options.Family = true;
			options.FamilyAndAssembly = true;
			options.FamilyOrAssembly = true;
			options.Private = true;
			TypeInfo type = this.GetType("<Module>", options);
			// If the global type is missing, the cached result is an empty array and not null, so
			// later calls don't repeat the lookup.
			if (type == null) {
				this.m_GlobalFields = MemoryHelper.EmptyFieldArray;
				return;
			}
			// The cast assumes the global type's Fields array really holds FieldInfo elements.
			this.m_GlobalFields = (FieldInfo[])type.Fields;
		}
		private void LoadGlobalProperties() {
			TypeMatchOptions options = new TypeMatchOptions();
			options.Private = true;
			options.Assembly = true;
			options.Family = true;
			options.FamilyAndAssembly = true;
			options.FamilyOrAssembly = true;
			options.Private = true;
			TypeInfo type = this.GetType("<Module>", options);
			if (type == null) {
				this.m_GlobalProperties = MemoryHelper.EmptyPropertyArray;
				return;
			}
			this.m_GlobalProperties = (PropertyInfo[])type.Properties;
		}
		private void LoadGlobalMethods() {
			TypeMatchOptions options = new TypeMatchOptions();
			options.Private = true;
			options.Assembly = true;
			options.Family = true;
			options.FamilyAndAssembly = true;
			options.FamilyOrAssembly = true;
			options.Private = true;
			TypeInfo type = this.GetType("<Module>", options);
			if (type == null) {
				this.m_GlobalMethods = MemoryHelper.EmptyMethodArray;
				return;
			}
			this.m_GlobalMethods = (MethodInfo[])type.Methods;
		}
		private TypeInfo[] GetExportedTypes() {
			MetaDataTableRow[] rows = this.Scope.GetTable(MetaDataTableType.ExportedType).Rows;
			// Exported types are only resolved through the parent assembly. A module without an
			// assembly, or with an empty ExportedType table, gets null here and no extra slots.
			if (rows.Length == 0 || this.Assembly == null)
				return null;
			return this.Assembly.GetExportedTypes(rows);
		}
		private void LoadTypeDefs() {
			MetaDataTableRow[] rows = this.Scope.GetTable(MetaDataTableType.TypeDef).Rows;
			int cnt = rows.Length;
			TypeInfo[] exportedTypes = this.GetExportedTypes();
			if (exportedTypes != null)
				cnt += exportedTypes.Length;
			// The array holds every TypeDef row and then every exported type, so indexes below
			// rows.Length match TypeDef row order. With 10 rows and 3 exported types it has 13
			// slots, and the exported types fill slots 10 to 12.
			this.m_TypeDefs = new TypeInfo[cnt];
			// Types loaded under a major framework version of one are wrapped in TypeDefInfo1 and
			// all others in TypeDefInfo2, so the choice rests on the runtime that loaded the tools
			// and not on the module itself.
			bool fFrameworkVersionOne = ScopeManager.FrameworkVersion.Major == 1;
			for (int i = 0; i < rows.Length; i++) {
				MetaDataTableRow row = rows[i];
				// Null rows leave their slot null, which is why every reader of Types skips null
				// entries.
				if (row == null)
					continue;
				// A row that already has an info object reuses it, so each TypeDef row maps to
				// only one TypeInfo instance.
				if (row.ParentInfo != null)
					this.m_TypeDefs[i] = (TypeInfo)row.ParentInfo;
				else if (fFrameworkVersionOne)
					this.m_TypeDefs[i] = (row.ParentInfo as TypeDefInfo1) ?? new TypeDefInfo1(this.Scope, row, this);
				else
					this.m_TypeDefs[i] = (row.ParentInfo as TypeDefInfo2) ?? new TypeDefInfo2(this.Scope, row, this);
			}
			if (exportedTypes != null) {
				int j = 0;
				// Exported types are copied after the defined types so that the TypeDef indexes
				// keep lining up with row ids minus one.
				for (int i = rows.Length; i < cnt; i++)
					this.m_TypeDefs[i] = exportedTypes[j++];
			}
		}
		private void LoadTypeRefs() {
			MetaDataTableRow[] rows = this.Scope.GetTable(MetaDataTableType.TypeRef).Rows;
			int cnt = rows.Length;
			this.m_TypeRefs = new TypeInfo[cnt];
			for (int i = 0; i < cnt; i++)
				this.m_TypeRefs[i] = TypeInfo.New(this.Scope, rows[i].Token, this);
		}
		private void LoadCustomAttributes() {
			MetaDataTableRow[] rows = this.Scope.GetTable(MetaDataTableType.CustomAttribute).Rows;
			int count = rows.Length;
			this.m_CustomAttributes = new CustomAttributeInfo[count];
			for (int i = 0; i < count; i++)
				this.m_CustomAttributes[i] = new CustomAttributeInfo(this.Scope, rows[i].Token);
		}
		private void LoadImplMapRows() {
			MetaDataTableRow[] rows = this.Scope.GetTable(MetaDataTableType.ImplMap).Rows;
			int count = rows.Length;
			this.m_ImplMapRows = new MetaDataImplMapRow[count];
			for (int i = 0; i < count; i++)
				this.m_ImplMapRows[i] = rows[i] as MetaDataImplMapRow;
		}
		private void LoadClassLayoutRows() {
			MetaDataTableRow[] rows = this.Scope.GetTable(MetaDataTableType.ClassLayout).Rows;
			int count = rows.Length;
			this.m_ClassLayoutRows = new MetaDataClassLayoutRow[count];
			for (int i = 0; i < count; i++)
				this.m_ClassLayoutRows[i] = rows[i] as MetaDataClassLayoutRow;
		}
		#endregion
		#region Internal
		/// <summary>
		/// Gets the first field defined in the module that satisfies the specified predicate.
		/// </summary>
		/// <param name="predicate">A <see cref="FieldPredicate"/> instance which determines if the field is a match.</param>
		/// <returns>The first field defined in the module that matched the specified <paramref name="predicate"/>.</returns>
		internal FieldInfo FindField(FieldPredicate predicate) {
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			FieldInfo[] globalFields = this.GlobalFields;
			for (int i = 0; i < globalFields.Length; i++)
				if (predicate(globalFields[i]))
					return globalFields[i];
			return null;
		}
		/// <summary>
		/// Gets all the fields defined in the module that satisfy the specified predicate.
		/// </summary>
		/// <param name="predicate">A <see cref="FieldPredicate"/> instance which determines if the field is a match.</param>
		/// <returns>An array containing all the fields defined in the module that matched the specified <paramref name="predicate"/>.</returns>
		internal FieldInfo[] FindAllFields(FieldPredicate predicate) {
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			// The list comes from a shared pool, and the finally block hands it back even when the
			// predicate throws. The result is copied out with ToArray before the list is released.
			ArrayList list = MemoryHelper.RequestArrayList();
			try {
				foreach (FieldInfo info in this.GlobalFields) {
					if (predicate(info))
						list.Add(info);
				}
				return (FieldInfo[])list.ToArray(typeof(FieldInfo));
			}
			finally {
				MemoryHelper.ReleaseArrayList(list);
			}
		}
		/// <summary>
		/// Gets the last field defined in the module that satisfies the specified predicate.
		/// </summary>
		/// <param name="predicate">A <see cref="FieldPredicate"/> instance which determines if the field is a match.</param>
		/// <returns>The last field defined in the module that matched the specified <paramref name="predicate"/>.</returns>
		internal FieldInfo FindLastField(FieldPredicate predicate) {
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			FieldInfo[] globalFields = this.GlobalFields;
			for (int i = globalFields.Length - 1; i >= 0; i--)
				if (predicate(globalFields[i]))
					return globalFields[i];
			return null;
		}
		/// <summary>
		/// Gets the first method defined in the module that satisfies the specified predicate.
		/// </summary>
		/// <param name="predicate">A <see cref="MethodPredicate"/> instance which determines if the method is a match.</param>
		/// <returns>The first method defined in the module that matched the specified <paramref name="predicate"/>.</returns>
		internal MethodInfo FindMethod(MethodPredicate predicate) {
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			MethodInfo[] globalMethods = this.GlobalMethods;
			for (int i = 0; i < globalMethods.Length; i++)
				if (predicate(globalMethods[i]))
					return globalMethods[i];
			return null;
		}
		/// <summary>
		/// Gets all the methods defined in the module that satisfy the specified predicate.
		/// </summary>
		/// <param name="predicate">A <see cref="MethodPredicate"/> instance which determines if the method is a match.</param>
		/// <returns>An array containing all the methods defined in the module that matched the specified <paramref name="predicate"/>.</returns>
		internal MethodInfo[] FindAllMethods(MethodPredicate predicate) {
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			ArrayList list = MemoryHelper.RequestArrayList();
			try {
				foreach (MethodInfo info in this.GlobalMethods) {
					if (predicate(info))
						list.Add(info);
				}
				return (MethodInfo[])list.ToArray(typeof(MethodInfo));
			}
			finally {
				MemoryHelper.ReleaseArrayList(list);
			}
		}
		/// <summary>
		/// Gets the last method defined in the module that satisfies the specified predicate.
		/// </summary>
		/// <param name="predicate">A <see cref="MethodPredicate"/> instance which determines if the method is a match.</param>
		/// <returns>The last method defined in the module that matched the specified <paramref name="predicate"/>.</returns>
		internal MethodInfo FindLastMethod(MethodPredicate predicate) {
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			MethodInfo[] globalMethods = this.GlobalMethods;
			for (int i = globalMethods.Length - 1; i >= 0; i--)
				if (predicate(globalMethods[i]))
					return globalMethods[i];
			return null;
		}
		/// <summary>
		/// Gets the first property defined in the module that satisfies the specified predicate.
		/// </summary>
		/// <param name="predicate">A <see cref="PropertyPredicate"/> instance which determines if the property is a match.</param>
		/// <returns>The first property defined in the module that matched the specified <paramref name="predicate"/>.</returns>
		internal PropertyInfo FindProperty(PropertyPredicate predicate) {
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			PropertyInfo[] globalProperties = this.GlobalProperties;
			for (int i = 0; i < globalProperties.Length; i++)
				if (predicate(globalProperties[i]))
					return globalProperties[i];
			return null;
		}
		/// <summary>
		/// Gets all the properties defined in the module that satisfy the specified predicate.
		/// </summary>
		/// <param name="predicate">A <see cref="PropertyPredicate"/> instance which determines if the property is a match.</param>
		/// <returns>An array containing all the properties defined in the module that matched the specified <paramref name="predicate"/>.</returns>
		internal PropertyInfo[] FindAllProperties(PropertyPredicate predicate) {
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			ArrayList list = MemoryHelper.RequestArrayList();
			try {
				foreach (PropertyInfo info in this.GlobalProperties) {
					if (predicate(info))
						list.Add(info);
				}
				return (PropertyInfo[])list.ToArray(typeof(PropertyInfo));
			}
			finally {
				MemoryHelper.ReleaseArrayList(list);
			}
		}
		/// <summary>
		/// Gets the last property defined in the module that satisfies the specified predicate.
		/// </summary>
		/// <param name="predicate">A <see cref="PropertyPredicate"/> instance which determines if the property is a match.</param>
		/// <returns>The last property defined in the module that matched the specified <paramref name="predicate"/>.</returns>
		internal PropertyInfo FindLastProperty(PropertyPredicate predicate) {
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			PropertyInfo[] globalProperties = this.GlobalProperties;
			for (int i = globalProperties.Length - 1; i >= 0; i--)
				if (predicate(globalProperties[i]))
					return globalProperties[i];
			return null;
		}
		/// <summary>
		/// Gets the first type defined in the module that satisfies the specified predicate.
		/// </summary>
		/// <param name="predicate">A <see cref="TypePredicate"/> instance which determines if the type is a match.</param>
		/// <returns>The first type defined in the module that matched the specified <paramref name="predicate"/>.</returns>
		internal TypeInfo FindType(TypePredicate predicate) {
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			// Null slots in Types are skipped so that the predicate never gets null.
			foreach (TypeInfo info in this.Types) {
				if (info != null && predicate(info))
					return info;
			}
			return null;
		}
		/// <summary>
		/// Gets all the types defined in the module that satisfy the specified predicate.
		/// </summary>
		/// <param name="predicate">A <see cref="TypePredicate"/> instance which determines if the type is a match.</param>
		/// <returns>An array containing all the types defined in the module that matched the specified <paramref name="predicate"/>.</returns>
		internal TypeInfo[] FindAllTypes(TypePredicate predicate) {
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			ArrayList list = MemoryHelper.RequestArrayList();
			try {
				foreach (TypeInfo info in this.Types) {
					if (info != null && predicate(info))
						list.Add(info);
				}
				return (TypeInfo[])list.ToArray(typeof(TypeInfo));
			}
			finally {
				MemoryHelper.ReleaseArrayList(list);
			}
		}
		/// <summary>
		/// Gets the last type defined in the module that satisfies the specified predicate.
		/// </summary>
		/// <param name="predicate">A <see cref="TypePredicate"/> instance which determines if the type is a match.</param>
		/// <returns>The last type defined in the module that matched the specified <paramref name="predicate"/>.</returns>
		internal TypeInfo FindLastType(TypePredicate predicate) {
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			TypeInfo[] definedTypes = this.Types;
			// The search goes from the end, so exported types are checked before defined types.
			for (int i = definedTypes.Length - 1; i >= 0; i--) {
				TypeInfo info = definedTypes[i];
				if (info != null && predicate(info))
					return info;
			}
			return null;
		}
		internal ModuleReferenceInfo GetModuleReference(uint token) {
			// Only ModuleRef tokens are accepted, and any other table type throws. An unknown
			// ModuleRef token returns null.
			if (MetaDataToken.TypeFromToken(token) != MetaDataToken.mdtModuleRef)
				throw new ArgumentException("token must be a module reference", "token");
			foreach (ModuleReferenceInfo info in this.ModuleReferences) {
				if (info.Token == token)
					return info;
			}
			return null;
		}
		internal CustomAttributeInfo GetCustomAttribute(uint token) {
			if (this.m_CustomAttributes == null)
				this.LoadCustomAttributes();
			// Custom attributes are indexed by row id minus one. A token whose row id is zero or
			// past the table end makes this indexer throw.
			return this.m_CustomAttributes[(int)MetaDataToken.RidFromToken(token) - 1];
		}
		private MetaDataImplMapRow GetImplMapRow(uint token) {
			if (this.m_ImplMapRows == null)
				this.LoadImplMapRows();
			MetaDataImplMapRow result = null;
			foreach (MetaDataImplMapRow row in this.m_ImplMapRows) {
				if (row == null)
					continue;
				// MemberForwarded is a coded index. It is expanded to a full token with the coding
				// kind 73 before it is compared with the method token, and the first match wins.
				if (MetaDataToken.TokenFromCodedToken(row.MemberForwarded, 73u) != token)
					continue;
				result = row;
				break;
			}
			return result;
		}
		internal MetaDataClassLayoutRow GetClassLayoutRow(int token) {
			if (this.m_ClassLayoutRows == null)
				this.LoadClassLayoutRows();
			MetaDataClassLayoutRow result = null;
			foreach (MetaDataClassLayoutRow row in this.m_ClassLayoutRows) {
				if (row == null)
					continue;
				// Parent is compared with the TypeDef row id the caller passes in, not with a full
				// token, and the first match wins.
				if ((long)row.Parent != token)
					continue;
				result = row;
				break;
			}
			return result;
		}
		internal string GetImportScope(uint token) {
			MetaDataImplMapRow row = this.GetImplMapRow(token);
			// A method with no ImplMap row gets an empty string, while an ImplMap row whose module
			// reference can't be found gets null. Callers can tell the two cases apart.
			if (row == null)
				return String.Empty;
			ModuleReferenceInfo modRef = 
				this.GetModuleReference(MetaDataToken.TokenFromRid(row.ImportScope, MetaDataToken.mdtModuleRef));
			if (modRef == null)
				return null;
			return modRef.Name;
		}
		/// <summary>
		/// The LayoutKind enum is looked up among this module's own types, so outside the module
		/// that defines it this returns null and no layout argument is produced.
		/// </summary>
		private CustomAttributeArgument GetLayoutKindArgument(uint flags) {
			TypeInfo enumType = this.FindType(delegate(ITypeInfo type) {
				return type.FullName == STR_LayoutKind;
			});
			if (enumType == null)
				return null;
			// Each layout flag test maps to the enum field with the same name. If the named field
			// is missing, the argument is still built with a null field.
			if (CorTypeAttr.IsTdAutoLayout(flags))
				return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement, 
					enumType.FindField(delegate(IFieldInfo field) {
						return field.Name == "Auto";
					})
					);
			if (CorTypeAttr.IsTdExplicitLayout(flags))
				return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
					enumType.FindField(delegate(IFieldInfo field) {
						return field.Name == "Explicit";
					})
					);
			if (CorTypeAttr.IsTdSequentialLayout(flags))
				return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
					enumType.FindField(delegate(IFieldInfo field) {
						return field.Name == "Sequential";
					})
					);
			return null;
		}
		/// <summary>
		/// This rebuilds the StructLayout arguments from the TypeDef flags and the ClassLayout row.
		/// It returns null rather than an empty array when nothing can be produced.
		/// </summary>
		internal CustomAttributeArgument[] GetStructLayoutArguments(int typeDefRowID, uint typeDefFlags) {
			List<CustomAttributeArgument> args = new List<CustomAttributeArgument>();
			CustomAttributeArgument layout = this.GetLayoutKindArgument(typeDefFlags);
			if (layout != null)
				args.Add(layout);
			MetaDataClassLayoutRow classLayout = this.GetClassLayoutRow(typeDefRowID);
			// Without a ClassLayout row only the layout kind is returned, and Size and Pack are
			// left out.
			if (classLayout == null) {
				if (args.Count > 0)
					return args.ToArray();
				return null;
			}
			TypeInfo attrType = this.FindType(delegate(ITypeInfo type) {
				return type.FullName == STR_StructLayoutAttribute;
			});
			// Size and Pack are named fields of StructLayoutAttribute, so they are only added when
			// that attribute type is defined in this module.
			if (attrType == null) {
				if (args.Count > 0)
					return args.ToArray();
				return null;
			}
			IFieldInfo sizeField = attrType.FindField(delegate(IFieldInfo field) {
				return field.Name == STR_Size;
			});
			if (sizeField != null)
				args.Add(new CustomAttributeArgument(CustomAttributeArgumentType.PrimitiveValue, classLayout.ClassSize)
				{
					FieldOrPropName = STR_Size,
					FieldOrProperty = sizeField
				});
			IFieldInfo packField = attrType.FindField(delegate(IFieldInfo field) {
				return field.Name == STR_Pack;
			});
			if (packField != null)
				args.Add(new CustomAttributeArgument(CustomAttributeArgumentType.PrimitiveValue, classLayout.PackingSize)
				{
					FieldOrPropName = STR_Pack,
					FieldOrProperty = packField
				});
			if (args.Count > 0)
				return args.ToArray();
			return null;
		}
		/// <summary>
		/// A missing CharSet field on the attribute means no CharSet argument at all, even when the
		/// flags name a character set.
		/// </summary>
		private CustomAttributeArgument GetCharSetArgument(IFieldInfo charSetField, uint flags) {
			if (charSetField == null)
				return null;
			TypeInfo enumType = this.FindType(delegate(ITypeInfo type) {
				return type.FullName == STR_SystemRuntimeInteropServicesCharSet;
			});
			if (enumType == null)
				return null;
			// The checks run in the order Ansi, Auto, Unicode, and the first flag test that passes
			// decides the value.
			if (CorImplMapFlags.IsCharSetAnsi(flags))
				return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
					enumType.FindField(delegate(IFieldInfo field) {
						return field.Name == "Ansi";
					})
					) 
					{
						FieldOrPropName = STR_CharSet,
						FieldOrProperty = charSetField
					};
			if (CorImplMapFlags.IsCharSetAuto(flags))
				return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
					enumType.FindField(delegate(IFieldInfo field) {
						return field.Name == "Auto";
					})
					)
					{
						FieldOrPropName = STR_CharSet,
						FieldOrProperty = charSetField
					};
			if (CorImplMapFlags.IsCharSetUnicode(flags))
				return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
					enumType.FindField(delegate(IFieldInfo field) {
						return field.Name == "Unicode";
					})
					)
					{
						FieldOrPropName = STR_CharSet,
						FieldOrProperty = charSetField
					};
			return null;
		}
		/// <summary>
		/// This does not check callingConventionField for null, so the argument can carry a null
		/// field, unlike the CharSet argument.
		/// </summary>
		private CustomAttributeArgument GetCallingConventionArgument(IFieldInfo callingConventionField, uint flags) {
			TypeInfo enumType = this.FindType(delegate(ITypeInfo type) {
				return type.FullName == STR_SystemRuntimeInteropServicesCallingConvention;
			});
			if (enumType == null)
				return null;
			// The checks run in the order Cdecl, FastCall, StdCall, ThisCall, and only the first
			// flag test that passes is used.
			if (CorImplMapFlags.IsCallConvCdecl(flags))
				return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
					enumType.FindField(delegate(IFieldInfo field) {
						return field.Name == "Cdecl";
					})
					) 
					{
						FieldOrPropName = STR_CallingConvention,
						FieldOrProperty = callingConventionField
					};
			if (CorImplMapFlags.IsCallConvFastcall(flags))
				return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
					enumType.FindField(delegate(IFieldInfo field) {
						return field.Name == "FastCall";
					})
					)
					{
						FieldOrPropName = STR_CallingConvention,
						FieldOrProperty = callingConventionField
					};
			if (CorImplMapFlags.IsCallConvStdcall(flags))
				return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
					enumType.FindField(delegate(IFieldInfo field) {
						return field.Name == "StdCall";
					})
					)
					{
						FieldOrPropName = STR_CallingConvention,
						FieldOrProperty = callingConventionField
					};
			if (CorImplMapFlags.IsCallConvThiscall(flags))
				return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
					enumType.FindField(delegate(IFieldInfo field) {
						return field.Name == "ThisCall";
					})
					)
					{
						FieldOrPropName = STR_CallingConvention,
						FieldOrProperty = callingConventionField
					};
			return null;
		}
		/// <summary>
		/// This rebuilds the DllImport arguments for a method from its ImplMap row. It returns null
		/// when there is no row or when DllImportAttribute is not among this module's types, and
		/// otherwise returns a possibly empty array.
		/// </summary>
		internal CustomAttributeArgument[] GetImportAttributeArguments(MethodInfo info) {
			MetaDataImplMapRow row = this.GetImplMapRow(info.Token);
			if (row == null)
				return null;
			List<CustomAttributeArgument> args = new List<CustomAttributeArgument>();
			TypeInfo attrType = this.FindType(delegate(ITypeInfo type) {
				return type.FullName == "System.Runtime.InteropServices.DllImportAttribute";
			});
			if (attrType == null)
				return null;
			string importName = row.ImportName;
			// EntryPoint is only emitted when the imported name differs from the method name,
			// because an equal name is the default.
			if (importName != info.Name) {
				IFieldInfo entryPointField = attrType.FindField(delegate(IFieldInfo field) {
					return field.Name == STR_EntryPoint;
				});
				if (entryPointField != null)
					args.Add(new CustomAttributeArgument(CustomAttributeArgumentType.PrimitiveValue, importName)
					{
						FieldOrPropName = STR_EntryPoint,
						FieldOrProperty = entryPointField
					});
			}
			uint flags = row.MappingFlags;
			if (CorImplMapFlags.IsNoMangle(flags)) {
				IFieldInfo exactSpellingField = attrType.FindField(delegate(IFieldInfo field) {
					return field.Name == STR_ExactSpelling;
				});
				if (exactSpellingField != null)
					args.Add(new CustomAttributeArgument(CustomAttributeArgumentType.PrimitiveValue, true)
					{
						FieldOrPropName = STR_ExactSpelling,
						FieldOrProperty = exactSpellingField
					});
			}
			CustomAttributeArgument charSet = this.GetCharSetArgument(attrType.FindField(delegate(IFieldInfo field) {
				return field.Name == STR_CharSet;
			}), flags);
			if (charSet != null)
				args.Add(charSet);
			if (CorImplMapFlags.IsSupportsLastError(flags)) {
				IFieldInfo setLastErrorField = attrType.FindField(delegate(IFieldInfo field) {
					return field.Name == STR_SetLastError;
				});
				if (setLastErrorField != null)
					args.Add(new CustomAttributeArgument(CustomAttributeArgumentType.PrimitiveValue, true)
					{
						FieldOrPropName = STR_SetLastError,
						FieldOrProperty = setLastErrorField
					});
			}
			CustomAttributeArgument callConv = this.GetCallingConventionArgument(attrType.FindField(delegate(IFieldInfo field) {
				return field.Name == STR_CallingConvention;
			}), flags);
			if (callConv != null)
				args.Add(callConv);
			// PreserveSig is only emitted when it is false, as an explicit false value.
			if (info.IsPreserveSig == false) {
				IFieldInfo preserveSigField = attrType.FindField(delegate(IFieldInfo field) {
					return field.Name == STR_PreserveSig;
				});
				if (preserveSigField != null)
					args.Add(new CustomAttributeArgument(CustomAttributeArgumentType.PrimitiveValue, false)
					{
						FieldOrPropName = STR_PreserveSig,
						FieldOrProperty = preserveSigField
					});
			}
			return args.ToArray();
		}
		internal TypeInfo GetType(uint token) {
			// When the scope has an assembly, the lookup goes only through it and the module's own
			// arrays are not used.
			if (this.Scope.Assembly != null)
				return this.Scope.Assembly.FindInfoByToken((int)token, null, 0) as TypeInfo;
			TypeInfo info = null;
			uint table = MetaDataToken.TypeFromToken(token);
			if (table == MetaDataToken.mdtTypeRef) {
				if (this.m_TypeRefs == null)
					this.LoadTypeRefs();
				// TypeRef row ids start at one, so row id N is read from slot N-1 of m_TypeRefs.
				info = this.m_TypeRefs[(int)MetaDataToken.RidFromToken(token) - 1];
			}
			else if (table == MetaDataToken.mdtTypeDef) {
				// Row id N is read from slot N-1, which holds because LoadTypeDefs puts TypeDef
				// rows first and in table order.
				info = this.Types[(int)MetaDataToken.RidFromToken(token) - 1];
			}
			if (info != null)
				return info;
			// This is reached for tokens of other tables, and also when a cached slot is null. The
			// row is then read straight from the scope, and its existing info is reused before a
			// new one is built.
			MetaDataTableRow row = this.Scope.GetRowByTokenForced(token);
			if (row.ParentInfo != null)
				return (TypeInfo)row.ParentInfo;
			return TypeInfo.New(this.Scope, row, this);
		}
		/// <summary>
		/// Gets the type defined in the module with the specified name.
		/// </summary>
		/// <param name="name">The full name of the type to locate.</param>
		/// <returns>A <see cref="TypeInfo"/> instance for the type with the specified <paramref name="name"/>.</returns>
		internal TypeInfo GetType(string name) {
			return this.GetType(name, null);
		}
		/// <summary>
		/// Gets the type defined in the module with the specified name which matches the specified <paramref name="options"/>
		/// </summary>
		/// <param name="name">The full name of the type to locate.</param>
		/// <param name="options">A <see cref="TypeMatchOptions"/> instance which determines if privately defined types should be matched.</param>
		/// <returns>A <see cref="TypeInfo"/> instance for the type with the specified <paramref name="name"/> that matches the specified <paramref name="options"/>.</returns>
		internal TypeInfo GetType(string name, TypeMatchOptions options) {
			// A null name throws ArgumentNullException and an empty name throws ArgumentException.
			if (name == null)
				throw new ArgumentNullException("name");
			if (name.Length == 0)
				throw new ArgumentException("Argument cannot be an empty string.", "name");
			// A null options means the default TypeMatchOptions is used.
			if (options == null)
				options = new TypeMatchOptions();
			string typeName = name;
			// The text before the last period is taken as the namespace and put into options, and
			// only the rest is compared with NestedName. Because options is changed in place, a
			// caller's TypeMatchOptions keeps that namespace after the call.
			int lastPeriod = typeName.LastIndexOf('.');
			if (lastPeriod >= 0) {
				options.AddNamespace(name.Substring(0, lastPeriod));
				typeName = typeName.Substring(lastPeriod + 1);
			}
			foreach (TypeInfo typeInfo in this.Types) {
				if (typeInfo == null)
					continue;
				if (options.MatchesType(typeInfo)) {
					if (typeInfo.NestedName == typeName)
						return typeInfo;
				}
			}
			return null;
		}
		/// <summary>
		/// Gets an array of all the public types defined in the module.
		/// </summary>
		/// <returns>An array of all the public types defined in the module.</returns>
		internal TypeInfo[] GetTypes() {
			return this.GetTypes(null);
		}
		/// <summary>
		/// Gets an array of all the types defined in the module which match the specified <paramref name="options"/>.
		/// </summary>
		/// <param name="options">A <see cref="TypeMatchOptions"/> instance which determines if privately defined types should be matched.</param>
		/// <returns>An array of all the types defined in the module which match the specified <paramref name="options"/>.</returns>
		internal TypeInfo[] GetTypes(TypeMatchOptions options) {
			if (options == null)
				options = new TypeMatchOptions();
			ArrayList list = MemoryHelper.RequestArrayList();
			try {
				foreach (TypeInfo typeInfo in this.Types) {
					if (typeInfo == null)
						continue;
					if (options.MatchesType(typeInfo))
						list.Add(typeInfo);
				}
				return (TypeInfo[])list.ToArray(typeof(TypeInfo));
			}
			finally {
				MemoryHelper.ReleaseArrayList(list);
			}
		}
		#endregion
		//------------------------------------------------------------------------
		//									Public interface
		//------------------------------------------------------------------------
		#region Public
		Hashtable TypeInfoHash {
			// The table is created lazily on the first access.
			get {
				if (this._TypeInfoHash == null)
					this._TypeInfoHash = new Hashtable();
				return this._TypeInfoHash;
			}
		}
		/// <summary>
		/// Gets an array of all the assemblies which this module references, and which are used within the module.
		/// </summary>
		internal AssemblyReferenceInfo[] AssemblyReferences {
			get {
				if(this.m_AssemblyReferences == null)
					this.LoadAssemblyReferences();
				return this.m_AssemblyReferences;
			}
		}
		/// <summary>
		/// Gets an array of all the modules which this module references, and which are used within this module.
		/// </summary>
		internal ModuleReferenceInfo[] ModuleReferences {
			get {
				if(this.m_ModuleReferences == null)
					this.LoadModuleReferences();
				return this.m_ModuleReferences;
			}
		}

		/// <summary>
		/// Gets an array of all the global fields declared within the module.
		/// </summary>
		internal FieldInfo[] GlobalFields {
			get {
				if(this.m_GlobalFields == null)
					this.LoadGlobalFields();
				return this.m_GlobalFields;
			}
		}

		/// <summary>
		/// Gets an array of all the global methods declared within the module.
		/// </summary>
		internal MethodInfo[] GlobalMethods {
			get {
				if(this.m_GlobalMethods == null)
					this.LoadGlobalMethods();
				return this.m_GlobalMethods;
			}
		}

		/// <summary>
		/// Gets an array of all the global properties declared within the module.
		/// </summary>
		internal PropertyInfo[] GlobalProperties {
			get {
				if(this.m_GlobalProperties == null)
					this.LoadGlobalProperties();
				return this.m_GlobalProperties;
			}
		}

		/// <summary>
		/// Gets an array of all the types (public and private) defined within the module.
		/// </summary>
		internal TypeInfo[] Types {
			get {
				if(this.m_TypeDefs == null)
					this.LoadTypeDefs();
				return this.m_TypeDefs;
			}
		}
		/// <summary>
		/// Builds the display text.
		/// </summary>
		/// <param name="builder">The builder that the display text will be appended to.</param>
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append(this.Name);
		}
		/// <summary>
		/// Gets a new instance with is a copy of this instance which can have its properties changed.
		/// </summary>
		/// <returns>The cloned <see cref="ModuleInfo"/> instance.</returns>
		public ModuleInfo Clone(AssemblyInfo assembly) {
			// The clone gets a fresh row lookup and empty caches, and its only link to this
			// instance is through the scope and token.
			return new ModuleInfo(this.Scope, this.Token, assembly);
		}
		/// <summary>
		/// Gets the name of the module.
		/// </summary>
		/// <seealso cref="MemberInfo.Name"/>
		public override string Name {
			get {
				return this.m_Row.Name;
			}
		}
		#endregion
		#region IModuleInfo interface implementation
		// Methods
		IFieldInfo IModuleInfo.FindField(FieldPredicate predicate) {
			return this.FindField(predicate);
		}
		IFieldInfo[] IModuleInfo.FindAllFields(FieldPredicate predicate) {
			return this.FindAllFields(predicate);
		}
		IFieldInfo IModuleInfo.FindLastField(FieldPredicate predicate) {
			return this.FindLastField(predicate);
		}
		IMethodInfo IModuleInfo.FindMethod(MethodPredicate predicate) {
			return this.FindMethod(predicate);
		}
		IMethodInfo[] IModuleInfo.FindAllMethods(MethodPredicate predicate) {
			return this.FindAllMethods(predicate);
		}
		IMethodInfo IModuleInfo.FindLastMethod(MethodPredicate predicate) {
			return this.FindLastMethod(predicate);
		}
		IPropertyInfo IModuleInfo.FindProperty(PropertyPredicate predicate) {
			return this.FindProperty(predicate);
		}
		IPropertyInfo[] IModuleInfo.FindAllProperties(PropertyPredicate predicate) {
			return this.FindAllProperties(predicate);
		}
		IPropertyInfo IModuleInfo.FindLastProperty(PropertyPredicate predicate) {
			return this.FindLastProperty(predicate);
		}
		ITypeInfo IModuleInfo.FindType(TypePredicate predicate) {
			return this.FindType(predicate);
		}
		ITypeInfo[] IModuleInfo.FindAllTypes(TypePredicate predicate) {
			return this.FindAllTypes(predicate);
		}
		ITypeInfo IModuleInfo.FindLastType(TypePredicate predicate) {
			return this.FindLastType(predicate);
		}
		ITypeInfo IModuleInfo.GetType(string name) {
			return this.GetType(name);
		}
		ITypeInfo IModuleInfo.GetType(string name, TypeMatchOptions options) {
			return this.GetType(name, options);
		}
		ITypeInfo[] IModuleInfo.GetTypes() {
			return this.GetTypes();
		}
		ITypeInfo[] IModuleInfo.GetTypes(TypeMatchOptions options) {
			return this.GetTypes(options);
		}
		/// <summary>
		/// Gets the value of a module version ID (MVID).
		/// </summary>
		/// <remarks>
		/// An MVID is a GUID that identifies a module. When a module is built, the compiler incorporates the MVID into the module. The next time the module is built, the compiler changes the MVID again.
		/// </remarks>
		/// <seealso cref="Module.ModuleVersionId"/>
		public Guid MVID {
			get {
				return this.m_Row.MVID;
			}
		}
		IAssemblyReferenceInfo[] IModuleInfo.AssemblyReferences {
			get {
				return this.AssemblyReferences;
			}
		}
		IModuleReferenceInfo[] IModuleInfo.ModuleReferences {
			get {
				return this.ModuleReferences;
			}
		}
		IFieldInfo[] IModuleInfo.GlobalFields {
			get {
				return this.GlobalFields;
			}
		}
		IMethodInfo[] IModuleInfo.GlobalMethods {
			get {
				return this.GlobalMethods;
			}
		}
		ITypeInfo[] IModuleInfo.Types {
			get {
				return this.Types;
			}
		}
		#endregion
	}
}
