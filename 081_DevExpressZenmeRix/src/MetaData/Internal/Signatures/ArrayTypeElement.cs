/*
 * Reads an array type from a metadata signature and presents it as a type. Parse reads, in order,
 * the element type, the rank, a list of sizes and a list of lower bounds. Name and FullName are
 * the element type's names with a bracket suffix built from that shape. The base type is the
 * scope's array type. Interfaces, fields, methods, properties and events are all taken from that
 * base type, or from the base class when it is null.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	using System;
	using System.Reflection;
	using System.Text;


	internal class ArrayTypeElement : TypeElement, IArrayTypeInfo {
		TypeElement m_Type;
		int m_Rank;
		/// <summary>
		/// This can hold fewer entries than m_Rank, so the suffix prints bounds only for dimensions
		/// that have a size.
		/// </summary>
		int[] m_Sizes;
		int[] m_LoBounds;
		public ArrayTypeElement(IMetaDataScopeItem owner, SignatureParser parser): base(owner, parser) {
		}

		/// <summary>
		/// Example: rank 2, sizes [2,4], lower bounds [1] gives "[1...2, 0...4]". A missing lower
		/// bound counts as 0. Rank 2 with sizes [3] gives "[0...3,]".
		/// </summary>
		void GetArraySuffix(StringBuilder builder) {
			builder.Append('[');
			
			for (int i = 0; i < m_Rank; i++) {
				if (m_Sizes.Length > i) {
					int size = m_Sizes[i];
					int bound = 0;
					if (m_LoBounds.Length > i) {
						bound = m_LoBounds[i];
					}
					if (i > 0) {
						builder.Append(' ');
					}
					builder.Append(bound);
					builder.Append("...");
					builder.Append(size);
				}
				if (i < m_Rank - 1) {
					builder.Append(',');
				}
			}

			builder.Append(']');
		}
		string GetArraySuffix() {
			// The builder comes from a pool, and the finally block returns it to the pool even
			// when building the suffix throws.
			StringBuilder stb = MemoryHelper.RequestStringBuilder(16);
			try {
				GetArraySuffix(stb);
				return stb.ToString();
			}
			finally {
				MemoryHelper.ReleaseStringBuilder(stb);
			}
		}
		protected override void Parse(SignatureParser parser){
			// This skips the leading tag value, so ReadType starts at the element type, as the
			// array signature layout requires.
			parser.ReadValue();
			m_Type = parser.ReadType(Owner);
			
			m_Rank = (int)parser.ReadValue();

			// The sizes list and the lower-bounds list each begin with their own count, so the
			// lower-bounds read must follow the sizes read.
			uint sizeCount = parser.ReadValue();
			m_Sizes = new int[sizeCount];
			for (int i = 0; i < (int)sizeCount; i++) {
				m_Sizes[i] = (int)parser.ReadValue();
			}

			uint loBoundsCount = parser.ReadValue();
			m_LoBounds = new int[loBoundsCount];
			for (int i = 0; i < (int)loBoundsCount; i++) {
				m_LoBounds[i] = (int)parser.ReadValue();
			}
		}
		public override bool IsSubclassOf(string typeName) {
			if(BaseType == null) {
				return false;
			}
			return BaseType.FullName == typeName || BaseType.IsSubclassOf(typeName);
		}
		public TypeElement Type {
			get { return m_Type; }
		}
		public int Rank {
			get { return m_Rank; }
		}
		public int[] Sizes {
			get { return m_Sizes; }
		}
		public int[] LoBounds {
			get { return m_LoBounds; }
		}
		public override ITypeInfo[] GetInterfaces() {
			if(BaseType == null) {
				return MemoryHelper.EmptyTypeArray;
			}
			return BaseType.GetInterfaces();
		}

		#region ITypeInfo Members
		public override string Name {
			get { return m_Type.Name + GetArraySuffix(); }
		}
		public override string Namespace {
			get { return m_Type.Namespace; }
		}
		public override string FullName {
			get {
				// When generic parameters are still open and this is not a definition, there is no
				// concrete name, so null is returned.
				if (!IsGenericDefinition && HasGenericParameters) {
					return null;
				}
				return m_Type.FullName + GetArraySuffix();
			}
		}
		public override string FullyQualifiedName {
			get {
				if (!IsGenericDefinition && HasGenericParameters) {
					return null;
				}
				// This relies on FullName, so it is also null in the open-generic case.
				return FullName + ", " + Assembly.FullName;
			}
		}
		/// <summary>
		/// This can be null when the scope has no array type, which is why the member accessors
		/// check for it.
		/// </summary>
		public override ITypeInfo BaseType {
			get { return Scope.ArrayType; }
		}
		public override ITypeInfo[] Interfaces {
			get {
				if(BaseType == null) {
					return base.Interfaces;
				}
				return BaseType.Interfaces;
			}
		}
		public override Visibility Visibility {
			get { return Visibility.Public; }
		}
		public override bool HasElementType {
			get { return true; }
		}

		public override ITypeInfo ElementType {
			get { return m_Type; }
		}

		public override bool IsArray {
			get { return true; }
		}

		public override bool IsClass {
			get { return true; }
		}

		public override bool IsSealed {
			get { return true; }
		}

		public override bool IsImport {
			get { return false; }
		}
		public override IFieldInfo[] Fields {
			get {
				if (BaseType == null) {
					return base.Fields;
				}
				return BaseType.Fields;
			}
		}
		/// <summary>
		/// These are no-ops because the members come from BaseType rather than being loaded here.
		/// </summary>
		public override void LoadMethodsForced()
		{
			//nop
		}
		public override void LoadFieldsForced() {
			//nop
		}
		public override IMethodInfo[] Methods {
			get {
				if (BaseType == null) {
					return base.Methods;
				}
				return BaseType.Methods;
			}
		}
		public override IPropertyInfo[] Properties {
			get {
				if (BaseType == null) {
					return base.Properties;
				}
				return BaseType.Properties;
			}
		}
		public override IEventInfo[] Events {
			get {
				if (BaseType == null) {
					return base.Events;
				}
				return BaseType.Events;
			}
		}

		public override bool HasGenericParameters {
			get {
				return m_Type.HasGenericParameters;
			}
		}

		#endregion ITypeInfo Members
	}
}
