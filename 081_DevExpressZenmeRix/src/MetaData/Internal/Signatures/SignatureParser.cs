/*
 * Decodes binary metadata signature blobs and custom attribute value blobs into element objects
 * and argument values. A parser is taken from a shared, lock-guarded queue by New, which hands it
 * a byte array and resets its cursor; the caller then reads from it and gives it back through
 * Release, after which the same instance may be handed to another caller with other data. All
 * reads move one shared cursor, m_Position: Peek methods decode the compressed integer at the
 * cursor without moving it, Read methods decode and advance, and the element classes are built
 * with the parser itself. Which subclass is created depends on the framework's major version, and
 * only the second one accepts the generic element kinds.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
    using System;
    using System.Collections.Generic;
    using Queue = System.Collections.Queue;
    using DevExpress.ZenmeRix.MetaData.Interop;
    using StringBuilder = System.Text.StringBuilder;
    using BitConverter = System.BitConverter;
    using CultureInfo = System.Globalization.CultureInfo;
    using Encoding = System.Text.Encoding;
    using UnicodeEncoding = System.Text.UnicodeEncoding;
    using ArrayList = System.Collections.ArrayList;
    using Rows;
    using Info;
    using System.Linq;
    using DevExpress.ZenmeRix.MetaData.Signatures;

    /// <summary>
    /// Base of both parser variants; the private constructor means only the nested SignatureParser1
    /// and SignatureParser2 can be instantiated, and only through New.
    /// </summary>
    abstract class SignatureParser {
        /// <summary>
        /// Token type table indexed by the low two bits of a compressed token; UncompressToken uses
        /// the remaining bits as the row id.
        /// </summary>
        static readonly uint[] g_tkCorEncodeToken = new uint[] { 
			0x02000000, 0x01000000, 0x1B000000, 0x72000000
        };

        /// <summary>
        /// Guards m_Parsers, which is static and shared by every thread that calls New or Release.
        /// </summary>
        static object m_ParsersLock = new object();

        /// <summary>
        /// Signature bytes of the current use of this pooled instance; replaced on every Init.
        /// </summary>
        byte[] m_Data;
        /// <summary>
        /// Cached length of m_Data; RemainingDataSize and AtEndOfSignature compare the cursor
        /// against it.
        /// </summary>
        int m_DataSize;
        /// <summary>
        /// Single read cursor shared by every Read method and by the element objects built from
        /// this parser.
        /// </summary>
        int m_Position;
        /// <summary>
        /// Idle parsers waiting for reuse; it is created lazily inside New, under m_ParsersLock.
        /// </summary>
        static Queue m_Parsers;

        /// <summary>
        /// Reads a type spec, which accepts a narrower set of leading elements than ReadType; each
        /// subclass decides which.
        /// </summary>
        public abstract TypeElement ReadTypeSpec(IMetaDataScopeItem owner);
        /// <summary>
        /// Reads one type by peeking its leading element type and building the matching element
        /// object; the subclass decides which element kinds are accepted.
        /// </summary>
        public abstract TypeElement ReadType(IMetaDataScopeItem owner);

		#region Private Non Static
		SignatureParser() {
            // can't create a public constructor for this class as the only way
            // to create SignatureParser is through New()
        }
        /// <summary>
        /// Prepares a pooled instance for new data; null or empty input throws before any field
        /// changes, so a failed Init leaves the previous state in place.
        /// </summary>
        void Init(byte[] data) {
            if (data == null) {
                throw new ArgumentNullException("data");
            }
            if (data.Length == 0) {
                throw new ArgumentException("Array contains no elements.", "data");
            }
            m_Data = data;
            m_DataSize = m_Data.Length;
            Reset();
        }
        /// <summary>
        /// Byte width of a compressed value, so IncrementPosition(DataSize) can advance by the
        /// enum's numeric value; BadData marks an undecodable lead byte.
        /// </summary>
        enum DataSize {
            BadData = -1,
            Byte = 1,
            Word = 2,
            DWord = 4
        }

        /// <summary>
        /// Decodes a compressed unsigned integer at the cursor without moving it, and picks the
        /// width from the high bits of the first byte: 0x03 gives 3 (Byte), 0x80 0x80 gives 0x80
        /// (Word), and 0xC0 0x00 0x40 0x00 gives 0x4000 (DWord). A lead byte of the form 111xxxxx,
        /// or too few remaining bytes, gives BadData.
        /// </summary>
        DataSize UncompressData(out uint data) {
            data = 0;
            int remaining = RemainingDataSize;
            if (remaining <= 0) {
                return DataSize.BadData;
            }
            byte b = m_Data[m_Position];
            if ((b & 0x80) == 0) {
                if (remaining < 1) {
                    return DataSize.BadData;
                }
                data = (uint)b;
                return DataSize.Byte;
            }
            if ((b & 0xC0) == 0x80) {
                if (remaining < 2) {
                    return DataSize.BadData;
                }
                data = ((uint)(b & 0x3F) << 8) + m_Data[m_Position + 1];
                return DataSize.Word;
            }
            if ((b & 0xE0) == 0xC0) {
                if (remaining < 4) {
                    return DataSize.BadData;
                }
                data = ((uint)(b & 0x1F) << 24) + ((uint)m_Data[m_Position + 1] << 16) + ((uint)m_Data[m_Position + 2] << 8) + m_Data[m_Position + 3];
                return DataSize.DWord;
            }
            return DataSize.BadData;
        }
        /// <summary>
        /// Decodes a compressed signed integer: the low bit of the unsigned value is the sign and
        /// the rest is shifted down, then sign-extended to the width of the encoding. Example: byte
        /// 0x06 gives 3, and byte 0x7B has its sign bit set, so 0x3D ORed with 0xFFFFFFC0 gives -3.
        /// </summary>
        DataSize UncompressSignedData(out int value) {
            value = 0;
            uint uncompressedData;
            DataSize dataSize = UncompressData(out uncompressedData);
            if (dataSize != DataSize.BadData) {
                // The sign is taken before the shift, because the shift drops that bit.
                uint signBit = uncompressedData & 1;
                uncompressedData = uncompressedData >> 1;
                if (signBit > 0) {
                    // Each mask fills every bit above the payload; a Byte keeps 6 payload bits, a
                    // Word 13 and a DWord 28.
                    switch (dataSize) {
                        case DataSize.Byte:
                            uncompressedData |= 0xFFFFFFC0; // -inverse(0x3f)
                            break;
                        case DataSize.Word:
                            uncompressedData |= 0xFFFFE000; // -inverse(0x1fff)
                            break;
                        case DataSize.DWord:
                            uncompressedData |= 0xF0000000; // -inverse(0x0fffffff)
                            break;
                    }
                }
                value = (int)uncompressedData;
            }
            return dataSize;
        }
        /// <summary>
        /// Decodes a compressed token. The low two bits choose the table type and the rest is the
        /// row id; for example 73 selects entry 1 with row id 18, and both are passed to
        /// MetaDataToken.TokenFromRid.
        /// </summary>
        DataSize UncompressToken(out uint token) {
            token = 0;
            uint uncompressedData;
            DataSize dataSize = UncompressData(out uncompressedData);
            if (dataSize != DataSize.BadData) {
                uint tokenType = g_tkCorEncodeToken[uncompressedData & 3];
                token = MetaDataToken.TokenFromRid(uncompressedData >> 2, tokenType);
            }
            return dataSize;
        }
        void IncrementPosition(DataSize value) {
            IncrementPosition((int)value);
        }
        /// <summary>
        /// Rejects a zero or negative step and any step past the end, so the cursor can never go
        /// beyond m_DataSize through this path.
        /// </summary>
        void IncrementPosition(int value) {
            if (value <= 0) {
                throw new ArgumentOutOfRangeException("value", value, "Argument is out of range.");
            }
            if (value > RemainingDataSize) {
                throw new ArgumentException("Cannot incremenet position past end of data.", "value");
            }
            m_Position += value;
        }
        void Reset() {
            m_Position = 0;
        }
        #endregion

        #region Private Static
        /// <summary>
        /// Major version 1 gets the parser without generic element kinds, and every other version
        /// gets SignatureParser2.
        /// </summary>
        static SignatureParser CreateNewParser() {
            switch (ScopeManager.FrameworkVersion.Major) {
                case 1:
                    return new SignatureParser1();
                case 2:
                default:
                    return new SignatureParser2();
            }
        }
        #endregion

        #region Public Properties
        int RemainingDataSize {
            get {
				return m_DataSize - m_Position;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Peeks at the first compressed value and uses its calling convention to decide whether
        /// the blob is a method or a field signature; the peek does not consume it, so the
        /// signature reader that is chosen starts at the same byte.
        /// </summary>
        public SignatureElement ReadMemberRefSig(IMetaDataScopeItem owner) {
            uint callingConvention = CorCallingConvention.GetCallingConvention(PeekValue());
            switch (callingConvention) {
                case CorCallingConvention.Default:
                case CorCallingConvention.VarArg:
                    return ReadMethodSig(owner);
                case CorCallingConvention.Field:
                    return ReadFieldSig(owner);
                default:
                    throw new InvalidOperationException("Invalid signature type for member ref.");
            }
        }
        /// <summary>
        /// Built through MethodSig.New with this parser, so parsing starts at the current cursor.
        /// </summary>
        public MethodSig ReadMethodSig(IMetaDataScopeItem owner) {
            return MethodSig.New(owner, this);
        }
		public FieldSig ReadFieldSig(IMetaDataScopeItem owner) {
			return new FieldSig(owner, this);
		}
        public LocalVarSig ReadLocalVarSig(IMetaDataScopeItem owner) {
            return new LocalVarSig(owner, this);
        }
        public PropertySig ReadPropertySig(IMetaDataScopeItem owner) {
            return new PropertySig(owner, this);
        }
		public MethodSpecSig ReadMethodSpecSig(IMetaDataScopeItem owner) {
			return new MethodSpecSig(owner, this);
		}
        /// <summary>
        /// Returns an empty array when no modifier marker is at the cursor; otherwise it collects
        /// consecutive required or optional modifiers. The loop only ends once each
        /// CustomModifierInfo built from this parser has moved the cursor past a marker, because
        /// PeekValue would otherwise keep returning the same value.
        /// </summary>
        public CustomModifierInfo[] ReadCustomMods(IMetaDataScopeItem owner) {
            uint element = PeekValue();
            if (element != CorElementType.CModReqd && element != CorElementType.CModOpt) {
                return new CustomModifierInfo[0];
            }
            // The list comes from MemoryHelper's pool and is given back in finally, even when
            // parsing a modifier throws.
            ArrayList list = MemoryHelper.RequestArrayList();
            try {
                while (element == CorElementType.CModReqd || element == CorElementType.CModOpt) {
					list.Add(new CustomModifierInfo(owner, this));
                    element = PeekValue();
                }
                return (CustomModifierInfo[])list.ToArray(typeof(CustomModifierInfo));
            } finally {
                MemoryHelper.ReleaseArrayList(list);
            }
        }
        public ParamElement ReadParam(IMetaDataScopeItem owner) {
            return new ParamElement(owner, this);
        }
        public RetTypeElement ReadRetType(IMetaDataScopeItem owner) {
            return new RetTypeElement(owner, this);
        }
        public TypedByRefElement ReadTypedByRef(IMetaDataScopeItem owner) {
            return new TypedByRefElement(owner, this);
        }
        public VoidElement ReadVoid(IMetaDataScopeItem owner) {
            return new VoidElement(owner, this);
        }
        public LocalVarElement ReadLocalVar(IMetaDataScopeItem owner) {
            return new LocalVarElement(owner, this);
        }
        public ByRefType ReadByRefType(IMetaDataScopeItem owner) {
            return new ByRefType(owner, this);
        }

        /// <summary>
        /// Decodes without advancing, so the caller can look at the next element kind and then hand
        /// the parser to the constructor that consumes it; undecodable data throws instead of
        /// returning a sentinel.
        /// </summary>
        public uint PeekValue() {
            uint uncompressedData;
            DataSize dataSize = UncompressData(out uncompressedData);
            if (dataSize == DataSize.BadData) {
                throw new InvalidOperationException("Signature contains invalid data.");
            }
            return uncompressedData;
        }
        public int PeekSignedData() {
            int uncompressedData;
            DataSize dataSize = UncompressSignedData(out uncompressedData);
            if (dataSize == DataSize.BadData) {
                throw new InvalidOperationException("Signature contains invalid data.");
            }
            return uncompressedData;
        }
        public uint PeekToken() {
            uint uncompressedData;
            DataSize dataSize = UncompressToken(out uncompressedData);
            if (dataSize == DataSize.BadData) {
                throw new InvalidOperationException("Signature contains invalid data.");
            }
            return uncompressedData;
        }
        /// <summary>
        /// Same decoding as PeekValue, but the cursor then moves by the encoded width: 1, 2 or 4
        /// bytes.
        /// </summary>
        public uint ReadValue() {
            uint uncompressedData;
            DataSize dataSize = UncompressData(out uncompressedData);
            if (dataSize == DataSize.BadData) {
                throw new InvalidOperationException("Signature contains invalid data.");
            }
            IncrementPosition(dataSize);
            return uncompressedData;
        }
        public int ReadSignedData() {
            int uncompressedData;
            DataSize dataSize = UncompressSignedData(out uncompressedData);
            if (dataSize == DataSize.BadData) {
                throw new InvalidOperationException("Signature contains invalid data.");
            }
            IncrementPosition(dataSize);
            return uncompressedData;
        }
        public uint ReadToken() {
            uint uncompressedData;
            DataSize dataSize = UncompressToken(out uncompressedData);
            if (dataSize == DataSize.BadData) {
                throw new InvalidOperationException("Signature contains invalid data.");
            }
            IncrementPosition(dataSize);
            return uncompressedData;
        }

        /// <summary>
        /// Reads the length prefix of a serialized string. A lead byte of 0xFF means a null string
        /// and gives -1. 0x05 gives 5, and 0x81 0x00 gives 256. The finally block moves the cursor
        /// past the prefix on every return path, and it moves one byte for the 0xFF case.
        /// </summary>
        int ReadStringLength() {
            int lengthLength = 1;
            try {
                if (m_Data[m_Position] == 0xFF) {
                    return -1;
                }
                if ((m_Data[m_Position] & ((int)0x80)) == 0) {
                    return m_Data[m_Position];
                }
                if ((m_Data[m_Position] & ((int)0x40)) == 0) {
                    lengthLength = 2;
                    return ((m_Data[m_Position] & 0x3F) << 8) | m_Data[m_Position + 1];
                }
                lengthLength = 4;
                return ((m_Data[m_Position] & 0x3F) << 24) | (m_Data[m_Position + 1] << 16) | (m_Data[m_Position + 2] << 8) | m_Data[m_Position + 3];
            } finally {
                m_Position += lengthLength;
            }
        }
        /// <summary>
        /// A negative length produces null. Otherwise it copies up to length bytes, one char per
        /// byte with the same code, and stops early at the end of the data, so a length that is too
        /// large gives a shorter string instead of an exception.
        /// </summary>
        string ReadString(int length) {
            if (length < 0) {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            int endsAt = m_Position + length;
            while (m_Position < endsAt && m_Data.Length > m_Position) {
                byte b = m_Data[m_Position];
                char c = (char)b;
                sb.Append(c);
                m_Position++;
            }
            return sb.ToString();
        }
        /// <summary>
        /// At the end of the data this returns an empty string without reading a length, which lets
        /// callers reach the end of the blob without an index error.
        /// </summary>
        string ReadSerString() {
            if (m_Data.Length <= m_Position) {
                return String.Empty;
            }
            int length = ReadStringLength();
            return ReadString(length);
        }
        /// <summary>
        /// Decodes every remaining byte as UTF-16 little-endian and advances two bytes per
        /// resulting char; an empty result leaves the cursor where it was.
        /// </summary>
        string ReadUnicodeString() {
            UnicodeEncoding ue = new UnicodeEncoding();
            string value = ue.GetString(m_Data, m_Position, m_Data.Length - m_Position);
            m_Position += String.IsNullOrEmpty(value) ? 0 : value.Length * 2;
            return value;
        }
        /// <summary>
        /// Constant values are read with useUnicode true (see ReadConstantValue), and custom
        /// attribute values with false.
        /// </summary>
        string ReadStringValue(bool useUnicode) {
            return useUnicode ? ReadUnicodeString() : ReadSerString();
        }

        /// <summary>
        /// Reads a fixed-width primitive at the cursor and advances by its size: 1 byte for
        /// Boolean, I1 and U1, 2 for Char, I2 and U2, 4 for I4, U4 and R4, and 8 for I8, U8 and R8.
        /// Any other element type, including I, U and 0, returns null and does not move the cursor.
        /// </summary>
        object ReadPrimitiveValue(uint primitiveType) {
            object value = null;
            switch (primitiveType) {
                case CorElementType.Boolean:
                    // Any nonzero byte reads as true.
                    value = m_Data[m_Position] == 0 ? false : true;
                    m_Position++;
                    break;
                case CorElementType.Char:
                    value = BitConverter.ToChar(m_Data, m_Position);
                    m_Position += 2;
                    break;
                case CorElementType.I1:
                    value = (sbyte)m_Data[m_Position];
                    m_Position++;
                    break;
                case CorElementType.I2:
                    value = BitConverter.ToInt16(m_Data, m_Position);
                    m_Position += 2;
                    break;
                case CorElementType.I4:
                    value = BitConverter.ToInt32(m_Data, m_Position);
                    m_Position += 4;
                    break;
                case CorElementType.I8:
                    value = BitConverter.ToInt64(m_Data, m_Position);
                    m_Position += 8;
                    break;
                case CorElementType.U1:
                    value = m_Data[m_Position];
                    m_Position++;
                    break;
                case CorElementType.U2:
                    value = BitConverter.ToUInt16(m_Data, m_Position);
                    m_Position += 2;
                    break;
                case CorElementType.U4:
                    value = BitConverter.ToUInt32(m_Data, m_Position);
                    m_Position += 4;
                    break;
                case CorElementType.U8:
                    value = BitConverter.ToUInt64(m_Data, m_Position);
                    m_Position += 8;
                    break;
                case CorElementType.R4:
                    value = BitConverter.ToSingle(m_Data, m_Position);
                    m_Position += 4;
                    break;
                case CorElementType.R8:
                    value = BitConverter.ToDouble(m_Data, m_Position);
                    m_Position += 8;
                    break;
            }
            return value;
        }
        /// <summary>
        /// Returns the first assembly reference whose FullName matches exactly, case-sensitively,
        /// resolved through Resolve; a null module, a null reference list or no match gives null.
        /// </summary>
        IAssemblyInfo GetAssembly(IModuleInfo module, string assemblyName) {
            if (module == null) {
                return null;
            }
            IAssemblyReferenceInfo[] assemblies = module.AssemblyReferences;
            if (assemblies == null) {
                return null;
            }
            foreach (IAssemblyReferenceInfo item in assemblies) {
                if (item != null && String.Compare(item.FullName, assemblyName, false) == 0) {
                    return item.Resolve();
                }
            }
            return null;
        }
        /// <summary>
        /// Reads a serialized type name and looks the type up by full name. A name without a comma
        /// is searched in the element's own assembly. A name such as "N.T, A" is split at the first
        /// comma into "N.T" and "A", and the type is then searched in the referenced assembly found
        /// through GetAssembly. Null is returned for an empty name or an unresolved assembly.
        /// </summary>
        ITypeInfo ReadTypeInfo(TypeElement typeElement) {
            string typeName = ReadSerString();
            if(string.IsNullOrEmpty(typeName)) return null;

            IAssemblyInfo assembly;
            int pos = typeName.IndexOf(',');
            if (pos < 0) {
                assembly = typeElement.Scope.Assembly;
            } else {
                string assemblyName = typeName.Substring(pos + 1).Trim();
                typeName = typeName.Substring(0, pos).Trim();
                assembly = GetAssembly(typeElement.Scope.Module, assemblyName);
            }
            if (assembly == null) {
                return null;
            }
            return assembly.FindType(delegate(ITypeInfo t) {
				return t.FullName == typeName;
            });
        }
        object ReadValue(TypeElement typeElement, bool useUnicode) {
            CustomAttributeArgumentType type;
            return ReadValue(typeElement, useUnicode, out type);
        }
        object ReadValue(TypeElement typeElement, bool useUnicode, out CustomAttributeArgumentType type) {
            return ReadValue(typeElement, null, useUnicode, out type);
        }

        /// <summary>
        /// Chooses how to read the value from the runtime class of the type element and sets type
        /// to describe what was returned: a primitive value, a type reference, or a list of enum
        /// fields. The scope is only used for boxed enum values; the overloads above pass null.
        /// </summary>
        object ReadValue(TypeElement typeElement, IMetaDataScope scope, bool useUnicode, out CustomAttributeArgumentType type) {
            type = CustomAttributeArgumentType.PrimitiveValue;

            StringTypeElement strEl = typeElement as StringTypeElement;
            if (strEl != null) {
                return ReadStringValue(useUnicode);
            }
            PrimitiveTypeElement primitiveEl = typeElement as PrimitiveTypeElement;
            if (primitiveEl != null) {
                return ReadPrimitiveValue(primitiveEl.PrimitiveElementType);
            }
            ClassTypeElement classEl = typeElement as ClassTypeElement;
            if (classEl != null) {
                type = CustomAttributeArgumentType.TypeOfExpression;
                ITypeInfo o = ReadTypeInfo(typeElement);
                return o;
            }

            // For a value type, the value is read with the enum's underlying primitive type, or I4
            // when the first field's type is not a primitive element, and is matched against the
            // enum's fields. A type that is not an enum gives null.
            ValueTypeElement valueEl = typeElement as ValueTypeElement;
            if (valueEl != null) {
                ITypeInfo enumType = valueEl.RealType;

                if (enumType.IsUnresolved)
                    enumType = enumType.Resolve();

                List<IFieldInfo> res = GetEnumFieldsByValue(enumType, underlyingType => ReadValue(underlyingType ?? new PrimitiveTypeElement(CorElementType.I4), useUnicode));
                if (res == null) return null;

                type = CustomAttributeArgumentType.EnumElement; return res;
            }
            // A boxed object value starts with a serialization tag byte. TaggedObject is followed
            // by a 4-byte element type and a primitive. Enum is followed by a type name,
            // optionally qualified with an assembly name that switches the scope used for the
            // lookup. Any other tag consumes the byte and yields null.
            ObjectTypeElement objEl = typeElement as ObjectTypeElement;
            if (objEl != null) {
                byte zero = m_Data[m_Position];
                m_Position++;

                if (zero == (int)CorSerializationType.TaggedObject) {
                    uint element = BitConverter.ToUInt32(m_Data, m_Position);
                    m_Position += 4;
                    return ReadPrimitiveValue(element);
                } else if (zero == (int)CorSerializationType.Enum) {
                    string fullName = ReadSerString();
                    string assemblyName;
                    fullName = PrepareTypeName(fullName, out assemblyName);
                    if (!string.IsNullOrEmpty(assemblyName))
                    {
                        scope = ScopeManager.FromName(assemblyName, new ResolvingContext(scope.Assembly));
                    }
                    
                    ITypeInfo t = scope != null?scope.Assembly.GetType(fullName):null;
                    // The first field's type gives the underlying primitive type used to read the
                    // value; when the name is not one of GetFieldOrPropType's names it maps to 0
                    // and the value read is null.
                    IFieldInfo f = t.Fields[0];
                    uint elementType = GetFieldOrPropType(f.Type.FullName);
                    object o = ReadPrimitiveValue(elementType);
                    // Only the first field with an equal value is returned; when none matches, the
                    // raw primitive is returned with PrimitiveValue.
                    foreach (IFieldInfo field in t.Fields)
                    {
                        if (field.Value != null && field.Value.Equals(o))
                        {
                            type = CustomAttributeArgumentType.EnumElement;
                            return new List<IFieldInfo> { field };
                        }
                    }
                    type = CustomAttributeArgumentType.PrimitiveValue;
                    return o;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the enum fields that describe a value, and returns null for a null type, a type
        /// that is not an enum, an enum without fields, or a null first field. The value is read
        /// only once, through readValueFunc, after those checks have passed.
        /// </summary>
        public static List<IFieldInfo> GetEnumFieldsByValue(ITypeInfo type, Func<PrimitiveTypeElement, object> readValueFunc)
        {
            if (type == null) return null;
            if (!type.IsEnum) return null;
            IFieldInfo[] fields = type.Fields;
            if (fields == null || fields.Length == 0) return null;
            bool isFlags = type.IsDefined("System.FlagsAttribute", false);
            IFieldInfo first = fields[0];
            if (first == null) return null;

            PrimitiveTypeElement underlyingType = first.Type as PrimitiveTypeElement;
            object value         = readValueFunc(underlyingType);
            List<IFieldInfo> res = new List<IFieldInfo>();
            foreach (IFieldInfo field in fields)
            {
                object fieldVal = field.Value;
                if (fieldVal != null)
                {
                    // For a flags enum, every field whose bits are all set in the value matches.
                    // With value 5 and fields None=0, A=1, C=2, B=4, the matches are None, A and
                    // B, because a zero field always matches.
                    if (isFlags)
                    {
                        try
                        {
                            long fieldValLong = Convert.ToInt64(fieldVal);
                            long valueLong = Convert.ToInt64(value);
                            if ((valueLong & fieldValLong) == fieldValLong)
                            {
                                res.Add(field);
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        // For a non-flags enum the search stops at the first equal field. Equality
                        // is checked on the boxed objects, so the value and the constant have to
                        // be of the same boxed type; when nothing matches the result is an empty
                        // list, not null.
                        if (fieldVal.Equals(value))
                        {
                            res.Add(field); break;
                        }
                    }
                } 
            }
            return res;
        }

        /// <summary>
        /// Splits "Type, Assembly..." at the first comma and trims both parts; with no comma the
        /// assembly name stays empty and the name is returned as it is.
        /// </summary>
        string PrepareTypeName(string typeName, out string assemblyName) {
            assemblyName = string.Empty;
            if(string.IsNullOrEmpty(typeName)) return string.Empty;
			int assemblyNameStr = typeName.IndexOf(",");
			if (assemblyNameStr < 0) {
				return typeName;
			}
			assemblyName = typeName.Substring(assemblyNameStr + 1).Trim();
			return typeName.Substring(0, assemblyNameStr).Trim();
		}
        /// <summary>
        /// Maps a primitive's full CLR type name to its element type code; any other name gives 0,
        /// which ReadPrimitiveValue treats as unknown.
        /// </summary>
        uint GetFieldOrPropType(string typeFullName) {
            switch (typeFullName) {
                case "System.Boolean":
                    return (int)CorElementType.Boolean;
                case "System.Char":
                    return (int)CorElementType.Char;
                case "System.SByte":
                    return (int)CorElementType.I1;
                case "System.Byte":
                    return (int)CorElementType.U1;
                case "System.Int16":
                    return (int)CorElementType.I2;
                case "System.UInt16":
                    return (int)CorElementType.U2;
                case "System.Int32":
                    return (int)CorElementType.I4;
                case "System.UInt32":
                    return (int)CorElementType.U4;
                case "System.Int64":
                    return (int)CorElementType.I8;
                case "System.UInt64":
                    return (int)CorElementType.U8;
                case "System.Single":
                    return (int)CorElementType.R4;
                case "System.Double":
                    return (int)CorElementType.R8;
                case "System.IntPtr":
                    return (int)CorElementType.I;
                case "System.UIntPtr":
                    return (int)CorElementType.U;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// A constant blob is a type followed by its value, and string constants are read as UTF-16
        /// through the true flag.
        /// </summary>
        public object ReadConstantValue(IMetaDataScopeItem owner) {
            TypeElement typeElement = ReadType(owner);
            return ReadValue(typeElement, true);
        }
        /// <summary>
        /// The two-byte prolog is read from the start of the blob regardless of the cursor and must
        /// equal 1; the cursor then moves past it. Fixed arguments are read in declared parameter
        /// order using each parameter's type. A null parameter leaves a null slot, and any
        /// exception during reading makes the whole result null.
        /// </summary>
        public CustomAttributeArgument[] ReadCustomAttributeArguments(MethodSig signature) {
            ushort prolog = BitConverter.ToUInt16(m_Data, 0);
            if (prolog != 1) return null;

            // The prolog is skipped before the signature is checked, so a null return here still
            // leaves the cursor after the prolog.
            m_Position += 2;
            if(signature == null || signature.Parameters == null) return null;
            CustomAttributeArgument[] res;
            try {
                int count = signature.Parameters.Length;
                res = new CustomAttributeArgument[count];
                for (int i = 0; i < count; i++) {
                    IParameterSignature sig = signature.Parameters[i];
                    if (sig != null) {
                        CustomAttributeArgumentType type;
                        object val = ReadValue(sig.Type as TypeElement, ((IMetaDataScopeItem)sig).Scope, false, out type);
                        res[i] = new CustomAttributeArgument(type, val);
                    }
                }
            } catch {
                return null;
            }
            return res;
        }
        /// <summary>
        /// Reads the type of a named argument. An Enum tag consumes the tag and the enum's type
        /// name and gives no element, so the caller returns null. A Type tag becomes a
        /// ClassTypeElement, whose value ReadValue then reads as a type name. Anything else is
        /// parsed as an ordinary type at the cursor.
        /// </summary>
        public TypeElement ReadAttributeArgumentType(IMetaDataScopeItem owner) {
            byte element = m_Data[m_Position];
            if (element == (int)CorSerializationType.Enum) {
                m_Position += 1;
                string type = ReadSerString();
                return null;
            } else if (m_Data[m_Position] == (int)CorSerializationType.Type) {
                m_Position += 1;
                return new ClassTypeElement(owner);
            } else {
                return ReadType(owner);
            }
        }
        /// <summary>
        /// Must be called with the cursor just after the fixed arguments, because it reads the
        /// 2-byte count of named arguments at the current position. Each entry is a Field or
        /// Property tag, a type and a name, followed by the value. An unknown tag, a missing type
        /// or name, a null value, or any exception ends parsing and makes the whole result null.
        /// </summary>
        public CustomAttributeArgument[] ReadCustomAttributeNamedArguments(MetaDataCustomAttributeRow owner) {
            TypeInfo attributeType = CustomAttributeInfo.GetCustomAttributeType(owner, owner.Scope);
            if (attributeType == null) return null;

            CustomAttributeArgument[] res;
            try {
                ushort numberOfNamedArgs = BitConverter.ToUInt16(m_Data, m_Position);
                m_Position += 2;

                res = new CustomAttributeArgument[numberOfNamedArgs];

                for (int i = 0; i < numberOfNamedArgs; i++) {
                    byte fieldOrProp = m_Data[m_Position];
                    m_Position++;
                    if (fieldOrProp != (int)CorSerializationType.Field && fieldOrProp != (int)CorSerializationType.Property) {
                        return null;
                    }
                    TypeElement elementType = null;
                    string name = string.Empty;
                    // For a TaggedObject entry, this code reads the name before the argument type;
                    // in every other case the type comes first.
                    if (m_Data[m_Position] == (int)CorSerializationType.TaggedObject) {
                        m_Position++;
                        name = ReadSerString();
                        elementType = ReadAttributeArgumentType(owner);
                    } else {
                        elementType = ReadAttributeArgumentType(owner);
                        name = ReadSerString();
                    }
                    if ((elementType == null) || String.IsNullOrEmpty(name)) {
                        return null;
                    }

                    CustomAttributeArgumentType type;
                    object value = ReadValue(elementType, false, out type);
                    if (value == null) {
                        return null;
                    }

                    CustomAttributeArgument newItem = new CustomAttributeArgument(type, value);
                    newItem.FieldOrPropName = name;
                    newItem.IsField = fieldOrProp == (int)CorSerializationType.Field;
                    newItem.AttributeType = attributeType;

                    res[i] = newItem;
                }
            } catch {
                return null;
            }
            return res;
        }
        /// <summary>
        /// True only when the cursor sits exactly on the last byte boundary; methods that move
        /// m_Position directly can push it past m_DataSize, and then this is false.
        /// </summary>
        public bool AtEndOfSignature { 
			get { 
				return m_Position == m_DataSize; 
			} 
		}
        #endregion

        /// <summary>
        /// Reuses an idle parser when the queue has one, and otherwise creates one for the current
        /// framework version. The lock covers both the dequeue and Init, so two callers never
        /// receive the same instance.
        /// </summary>
        public static SignatureParser New(byte[] data) {
            lock (m_ParsersLock) {
                if (m_Parsers == null) {
                    m_Parsers = new Queue();
                }
                if (m_Parsers.Count == 0) {
                    m_Parsers.Enqueue(CreateNewParser());
                }
                SignatureParser result = (SignatureParser)m_Parsers.Dequeue();
                result.Init(data);
                return result;
            }
        }

        /// <summary>
        /// Puts the parser back for reuse; its data is replaced on the next New, so the caller must
        /// not use it afterwards.
        /// </summary>
        public static void Release(SignatureParser parser) {
            lock (m_ParsersLock) {
                m_Parsers.Enqueue(parser);
            }
        }

        /// <summary>
        /// Reads type elements without the generic element kinds: a blob containing them throws
        /// from ReadType or ReadTypeSpec.
        /// </summary>
        class SignatureParser1 : SignatureParser {
            /// <summary>
            /// Peeks at the leading element type and builds the matching element object, which
            /// consumes the element from this parser. Kinds not listed, such as Void or ByRef,
            /// throw here and are read through their dedicated methods instead.
            /// </summary>
            public override TypeElement ReadType(IMetaDataScopeItem owner) {
                uint element = PeekValue();
                switch (element) {
                    case CorElementType.Boolean:
                    case CorElementType.Char:
                    case CorElementType.I1:
                    case CorElementType.U1:
                    case CorElementType.I2:
                    case CorElementType.U2:
                    case CorElementType.I4:
                    case CorElementType.U4:
                    case CorElementType.I8:
                    case CorElementType.U8:
                    case CorElementType.R4:
                    case CorElementType.R8:
                    case CorElementType.I:
                    case CorElementType.U:
                        return new PrimitiveTypeElement(owner, this);
                    case CorElementType.Array:
                        return new ArrayTypeElement(owner, this);
                    case CorElementType.Class:
                        return new ClassTypeElement(owner, this);
                    case CorElementType.FNPtr:
                        return new FunctionPtrTypeElement(owner, this);
                    case CorElementType.Object:
                        return new ObjectTypeElement(owner, this);
                    case CorElementType.Ptr:
                        return new PtrTypeElement(owner, this);
                    case CorElementType.String:
                        return new StringTypeElement(owner, this);
                    case CorElementType.SzArray:
                        return new SZArrayTypeElement(owner, this);
                    case CorElementType.ValueType:
                        return new ValueTypeElement(owner, this);
                    default:
                        throw new InvalidOperationException("Next element in signature is not a type.");
                }
            }
			/// <summary>
			/// A type spec is limited to pointer, function pointer and array forms in this variant.
			/// </summary>
			public override TypeElement ReadTypeSpec(IMetaDataScopeItem owner) {
				uint element = PeekValue();
				switch (element) {
					case CorElementType.Ptr:
						return new PtrTypeElement(owner, this);
					case CorElementType.FNPtr:
						return new FunctionPtrTypeElement(owner, this);
					case CorElementType.Array:
						return new ArrayTypeElement(owner, this);
					case CorElementType.SzArray:
						return new SZArrayTypeElement(owner, this);
					default:
						throw new InvalidOperationException("Next element in signature is not a type spec.");
				}
			}
        }

        /// <summary>
        /// Extends the first variant with generic instantiations and generic type and method
        /// parameters, in both ReadType and ReadTypeSpec.
        /// </summary>
        class SignatureParser2 : SignatureParser1 {
            public override TypeElement ReadType(IMetaDataScopeItem owner) {
                uint element = PeekValue();
                switch (element) {
                    case CorElementType.Boolean:
                    case CorElementType.Char:
                    case CorElementType.I1:
                    case CorElementType.U1:
                    case CorElementType.I2:
                    case CorElementType.U2:
                    case CorElementType.I4:
                    case CorElementType.U4:
                    case CorElementType.I8:
                    case CorElementType.U8:
                    case CorElementType.R4:
                    case CorElementType.R8:
                    case CorElementType.I:
                    case CorElementType.U:
                        return new PrimitiveTypeElement(owner, this);
                    case CorElementType.Array:
                        return new ArrayTypeElement(owner, this);
                    case CorElementType.Class:
                        return new ClassTypeElement(owner, this);
                    case CorElementType.FNPtr:
                        return new FunctionPtrTypeElement(owner, this);
                    case CorElementType.GenericInst:
                        return new GenericInstanceTypeElement(owner, this);
                    case CorElementType.MVar:
                        return new GenericMVarTypeElement(owner, this);
                    case CorElementType.Object:
                        return new ObjectTypeElement(owner, this);
                    case CorElementType.Ptr:
                        return new PtrTypeElement(owner, this);
                    case CorElementType.String:
                        return new StringTypeElement(owner, this);
                    case CorElementType.SzArray:
                        return new SZArrayTypeElement(owner, this);
                    case CorElementType.ValueType:
                        return new ValueTypeElement(owner, this);
                    case CorElementType.Var:
                        return new GenericVarTypeElement(owner, this);
                    default:
                        throw new InvalidOperationException("Next element in signature is not a type.");
                }
            }
			/// <summary>
			/// Accepts the first variant's type spec forms plus the three generic kinds; anything
			/// else throws.
			/// </summary>
			public override TypeElement ReadTypeSpec(IMetaDataScopeItem owner) {
				uint element = PeekValue();
				switch (element) {
					case CorElementType.Ptr:
						return new PtrTypeElement(owner, this);
					case CorElementType.FNPtr:
						return new FunctionPtrTypeElement(owner, this);
					case CorElementType.Array:
						return new ArrayTypeElement(owner, this);
					case CorElementType.SzArray:
						return new SZArrayTypeElement(owner, this);
					case CorElementType.GenericInst:
						return new GenericInstanceTypeElement(owner, this);
					case CorElementType.Var:
						return new GenericVarTypeElement(owner, this);
					case CorElementType.MVar:
						return new GenericMVarTypeElement(owner, this);
					default:
						throw new InvalidOperationException("Next element in signature is not a type spec.");
				}
			}
        }
    }
}
