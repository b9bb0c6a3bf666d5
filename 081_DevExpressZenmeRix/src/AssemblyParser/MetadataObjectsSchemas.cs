/*
 * Reads or skips the rows of several .NET metadata tables in an assembly image, with one class per
 * table, all derived from BaseTableScheme. Each ReadScheme reads a row's columns in file order
 * from a ByteReader into a new instance, so the instance it is called on serves only as a factory.
 * Heap index widths come from heapSize, and table or coded index widths come from the row counts
 * in TableRowsInfo. Tables whose rows are not kept report IsSkipped and give their row width
 * through GetSkipSchemeSize. The MethodDef scheme also follows a row's RVA into the PE image to
 * read the IL body, its header and any exception-clause sections, then puts the image reader's
 * position back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ZenmeRix.MetaData.Internal;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData;


namespace DevExpress.ZenmeRix.AssemblyParser {
    /// <summary>
    /// Row of the ClassLayout table: packing size, class size and the owning TypeDef row.
    /// </summary>
    class ClassLayoutScheme : BaseTableScheme {
        ushort _PackingSize;
        uint _ClassSize;
        uint _Parent;
        /// <summary>
        /// The 6 is the 2-byte packing size plus the 4-byte class size; the TypeDef index adds
        /// whatever width GetTableIndexSize derives from the row counts. This sum must match the
        /// bytes ReadScheme consumes, or later rows would be read misaligned.
        /// </summary>
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize,TableRowsInfo rowsNumbers) {
            uint result = 6;
            result += reader.GetTableIndexSize(TableType.TypeDef, rowsNumbers);
            return result;
        }
        /// <summary>
        /// A null reader gives a null row instead of an exception, as it does in every reading
        /// scheme here.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader,byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            ClassLayoutScheme scheme = new ClassLayoutScheme();
            // The reads must stay in column order because each one advances the reader: 2 bytes,
            // then 4, then the index.
            scheme._PackingSize = reader.ReadUInt16();
            scheme._ClassSize = reader.ReadUInt32();
            scheme._Parent = reader.ReadTableIndex(TableType.TypeDef, rowsNumbers);
            return scheme;
        }
        public uint ClassSize { get { return _ClassSize; } }
        public ushort PackingSize { get { return _PackingSize; } }
        public uint Parent { get { return _Parent; } }
        internal override TableType TableType { get { return TableType.ClassLayout; } }
    }
    /// <summary>
    /// Row of the Constant table: a type value, the owner as a HasConstant coded index, and a blob
    /// index for the value.
    /// </summary>
    class ConstantScheme : BaseTableScheme {
        ushort _Type;
        uint _Parent;
        uint _Value;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            ConstantScheme scheme = new ConstantScheme();
            // The type column is taken as a single 2-byte value.
            scheme._Type = reader.ReadUInt16();
            scheme._Parent = reader.ReadHasConstant(rowsNumbers);
            scheme._Value = reader.ReadIndexForBlobHeap(heapSize);
            return scheme;
        }
        internal override TableType TableType { get { return TableType.Constant; } }
        public uint Parent { get { return _Parent; } }
        public ushort Type { get { return _Type; } }
        public uint Value { get { return _Value; } }
    }
    /// <summary>
    /// Row of the CustomAttribute table: the attributed parent, the attribute constructor as a
    /// coded index, and a blob index for the encoded arguments.
    /// </summary>
    class CustomAttributeScheme : BaseTableScheme {
        uint _Parent;
        uint _Type;
        uint _Value;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            CustomAttributeScheme scheme = new CustomAttributeScheme();
            scheme._Parent = reader.ReadHasCustomAttribute(rowsNumbers);
            scheme._Type = reader.ReadCustomAttributeType(rowsNumbers);
            scheme._Value = reader.ReadIndexForBlobHeap(heapSize);
            return scheme;
        }
        public uint Parent { get { return _Parent; } }
        public uint Type { get { return _Type; } }
        public uint Value { get { return _Value; } }
        internal override TableType TableType { get { return TableType.CustomAttribute; } }
    }
    /// <summary>
    /// Row of the DeclSecurity table. Only the action and the permission-set blob index are kept.
    /// </summary>
    class DeclSecurityScheme : BaseTableScheme {
        uint _Action;
        uint _PermissionSet;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            DeclSecurityScheme scheme = new DeclSecurityScheme();
            scheme._Action = reader.ReadUInt16();
            // The parent coded index is consumed without being stored, so the reader lands on the
            // permission-set blob index.
            reader.SkipDeclSecurity(rowsNumbers);
            scheme._PermissionSet = reader.ReadIndexForBlobHeap(heapSize);
            return scheme;            
        }
        public uint Action { get { return _Action; } }
        public uint PermissionSet { get { return _PermissionSet; } }
        internal override TableType TableType { get { return TableType.DeclSecurity; } }
    }
    /// <summary>
    /// Row width 0, IsNullSheme and a null ReadScheme result mean this scheme has no columns and
    /// produces no row object.
    /// </summary>
    class ENCLogScheme : BaseTableScheme {
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return 0;
        }
        public override bool IsSkipped { get { return true; } }
        public override bool IsNullSheme { get { return true; } }
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return null;
        }
        internal override TableType TableType { get { return TableType.ENCLog; } }
    }
    class ENCMapScheme : BaseTableScheme {
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return 0;
        }
        public override bool IsSkipped { get { return true; } }
        public override bool IsNullSheme { get { return true; } }
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return null;
        }
        internal override TableType TableType { get { return TableType.ENCMap; } }
    }
    /// <summary>
    /// Row of the EventMap table. Through IMappingScheme it exposes Parent and Start, where Start
    /// is the first Event row index listed for that TypeDef.
    /// </summary>
    class EventMapScheme : BaseTableScheme, IMappingScheme {
        uint _Parent;
        uint _EventList;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            EventMapScheme scheme = new EventMapScheme();
            // The parent is a plain TypeDef index and the event list is a plain Event index; both
            // widths depend on the row counts of those tables.
            scheme._Parent = reader.ReadTableIndex(TableType.TypeDef, rowsNumbers);
            scheme._EventList = reader.ReadTableIndex(TableType.Event, rowsNumbers);
            return scheme;
        }
        public uint EventList { get { return _EventList; } }
        public uint Parent { get { return _Parent; } }
        uint IMappingScheme.Parent { get { return Parent; } }
        uint IMappingScheme.Start { get { return _EventList; } }
        internal override TableType TableType { get { return TableType.EventMap; } }
    }
    class EventPtrScheme : BaseTableScheme {
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return 0;
        }
        public override bool IsSkipped { get { return true; } }
        public override bool IsNullSheme { get { return true; } }
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return null;
        }
        internal override TableType TableType { get { return TableType.EventPtr; } }
    }
    /// <summary>
    /// Row of the Event table: name and event type are kept, and the flags are dropped.
    /// </summary>
    class EventScheme : BaseTableScheme {
        uint _NameIndex;
        uint _EventType;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            EventScheme scheme = new EventScheme();
            // The 2 flag bytes must still be consumed so the following name index is read from the
            // right offset.
            reader.Skip(2); //Event Flags
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._EventType = reader.ReadTypeDefOrRef(rowsNumbers);
            return scheme; ;
        }
        public uint EventType { get { return _EventType; } }
        public uint NameIndex { get { return _NameIndex; } }
        internal override TableType TableType { get { return TableType.Event; } }
    }
    /// <summary>
    /// Row of the ExportedType table.
    /// </summary>
    class ExportedTypeScheme : BaseTableScheme {
        uint _Flags;
        uint _TypeDefId;
        uint _TypeNameIndex;
        uint _TypeNamespaceIndex;
        uint _Implementation;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            ExportedTypeScheme scheme = new ExportedTypeScheme();
            scheme._Flags = reader.ReadUInt32();
            // TypeDefId is read as a raw 4-byte value, not as a table index, so its width does not
            // depend on row counts.
            scheme._TypeDefId = reader.ReadUInt32();
            scheme._TypeNameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._TypeNamespaceIndex = reader.ReadIndexForStringHeap(heapSize);
            // Implementation is a coded index whose width ReadImplementation works out from the
            // row counts.
            scheme._Implementation = reader.ReadImplementation(rowsNumbers);
            return scheme;
        }
        public uint Flags { get { return _Flags; } }
        public uint TypeDefId { get { return _TypeDefId; } }
        public uint TypeNameIndex { get { return _TypeNameIndex; } }
        public uint TypeNamespaceIndex { get { return _TypeNamespaceIndex; } }
        public uint Implementation { get { return _Implementation; } }
        internal override TableType TableType { get { return TableType.ExportedType; } }       
    }
    /// <summary>
    /// The FieldLayout table is skipped: GetSkipSchemeSize gives its row width and no row object is
    /// built.
    /// </summary>
    class FieldLayoutScheme : BaseTableScheme {
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            // 4 bytes of fixed data plus the width of a Field index.
            uint result = 4;
            result += reader.GetTableIndexSize(TableType.Field, rowsNumbers);
            return result;
        }
        public override bool IsSkipped { get { return true; } }
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return null;
        }
        internal override TableType TableType { get { return TableType.FieldLayout; } }
    }
    /// <summary>
    /// The FieldMarshal table is skipped. Its width is a HasFieldMarshal coded index plus a blob
    /// heap index.
    /// </summary>
    class FieldMarshalScheme : BaseTableScheme {
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            uint result = reader.GetHasFieldMarshalSize(rowsNumbers);
            result += reader.GetIndexForBlobHeapSize(heapSize);
            return result;
        }
        public override bool IsSkipped { get { return true; } }
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {           
            return null;
        }
        internal override TableType TableType { get { return TableType.FieldMarshal; } }
    }
    class FieldPtrScheme : BaseTableScheme {
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return 0;
        }
        public override bool IsSkipped { get { return true; } }
        public override bool IsNullSheme { get { return true; } }
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return null;
        }
        internal override TableType TableType { get { return TableType.FieldPtr; } }
    }
    /// <summary>
    /// The FieldRVA table is skipped: 4 bytes of fixed data plus a Field index per row.
    /// </summary>
    class FieldRVAScheme : BaseTableScheme {
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            uint result = 4;
            result += reader.GetTableIndexSize(TableType.Field, rowsNumbers);
            return result;
        }
        public override bool IsSkipped { get { return true; } }
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {                      
            return null;
        }
        internal override TableType TableType { get { return TableType.FieldRVA; } }
    }
    /// <summary>
    /// Row of the Field table: flags, a string heap name index and a blob heap signature index.
    /// </summary>
    class FieldScheme : BaseTableScheme {
        ushort _Flags;
        uint _NameIndex;
        uint _Signature;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            FieldScheme fieldScheme = new FieldScheme();
            fieldScheme._Flags = reader.ReadUInt16();
            fieldScheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            fieldScheme._Signature = reader.ReadIndexForBlobHeap(heapSize);
            return fieldScheme;
        }
        public ushort Flags { get { return _Flags; } }
        public uint NameIndex { get { return _NameIndex; } }
        public uint Signature { get { return _Signature; } }
        internal override TableType TableType { get { return TableType.Field; } }
    }
    /// <summary>
    /// Row of the File table: 4-byte flags, a name index and a blob index for the hash value.
    /// </summary>
    class FileScheme : BaseTableScheme {
        uint _Flags;
        uint _NameIndex;
        uint _HashValue;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            FileScheme scheme = new FileScheme();
            scheme._Flags = reader.ReadUInt32();
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._HashValue = reader.ReadIndexForBlobHeap(heapSize);
            return scheme;
        }
        public uint Flags { get { return _Flags; } }
        public uint HashValue { get { return _HashValue; } }
        public uint NameIndex { get { return _NameIndex; } }
        internal override TableType TableType { get { return TableType.File; } }
    }
    /// <summary>
    /// Row of the GenericParamConstraint table. It supplies both a skip width and a reader, so the
    /// two must describe the same columns.
    /// </summary>
    class GenericParamConstraintScheme : BaseTableScheme {
        uint _Owner;
        uint _Constraint;
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            // Owner is a GenericParam index, and Constraint is a TypeDefOrRef coded index; this
            // matches the reads in ReadScheme.
            uint result = reader.GetTableIndexSize(TableType.GenericParam, rowsNumbers);
            result += reader.GetTypeDefOrRefSize(rowsNumbers);
            return result;
        }
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            GenericParamConstraintScheme scheme = new GenericParamConstraintScheme();
            scheme._Owner = reader.ReadTableIndex(TableType.GenericParam, rowsNumbers);
            scheme._Constraint = reader.ReadTypeDefOrRef(rowsNumbers);
            return scheme;
        }
        public uint Constraint { get { return _Constraint; } }
        public uint Owner { get { return _Owner; } }
        internal override TableType TableType { get { return TableType.GenericParamConstraint; } }
    }
    /// <summary>
    /// Row of the GenericParam table.
    /// </summary>
    class GenericParamScheme : BaseTableScheme {
        uint _Number;
        uint _Flags;
        uint _Owner;
        uint _NameIndex;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            GenericParamScheme scheme = new GenericParamScheme();
            // Number and Flags are 2 bytes each in the row, widened into uint fields.
            scheme._Number = reader.ReadUInt16();
            scheme._Flags = reader.ReadUInt16();
            // The owner is a TypeOrMethodDef coded index, so it may refer to either a type or a
            // method.
            scheme._Owner = reader.ReadTypeOrMethodDef(rowsNumbers);
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            return scheme;
        }
        public uint Flags { get { return _Flags; } }
        public uint NameIndex { get { return _NameIndex; } }
        public uint Number { get { return _Number; } }
        public uint Owner { get { return _Owner; } }
        internal override TableType TableType { get { return TableType.GenericParam; } }
    }
    /// <summary>
    /// Row of the ImplMap table. It has both a skip width and a reader.
    /// </summary>
    class ImplMapScheme : BaseTableScheme {
        ushort _MappingFlags;
        uint _MemberForwarded;
        uint _ImportNameIndex;
        uint _ImportScope;
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            // Each term corresponds to one read in ReadScheme and in the same order. Changing one
            // side without the other desynchronises the table.
            uint result = 2; //mappingFlags
            result += reader.GetMemberForwarderSize(rowsNumbers);
            result += reader.GetIndexForStringHeapSize(heapSize);
            result += reader.GetTableIndexSize(TableType.ModuleRef, rowsNumbers);
            return result;
        }
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            ImplMapScheme scheme = new ImplMapScheme();
            scheme._MappingFlags = reader.ReadUInt16();
            scheme._MemberForwarded = reader.ReadMemberForwarder(rowsNumbers);
            scheme._ImportNameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._ImportScope = reader.ReadTableIndex(TableType.ModuleRef, rowsNumbers);
            return scheme;
        }
        public uint ImportNameIndex { get { return _ImportNameIndex; } }
        public uint ImportScope { get { return _ImportScope; } }
        public ushort MappingFlags { get { return _MappingFlags; } }
        public uint MemberForwarded { get { return _MemberForwarded; } }
        internal override TableType TableType { get { return TableType.ImplMap; } }
    }
    /// <summary>
    /// Row of the InterfaceImpl table: the implementing TypeDef index and the interface as a
    /// TypeDefOrRef coded index.
    /// </summary>
    class InterfaceImplScheme : BaseTableScheme {
        uint _Class;
        uint _Interface;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            InterfaceImplScheme scheme = new InterfaceImplScheme();
            scheme._Class = reader.ReadTableIndex(TableType.TypeDef, rowsNumbers);
            scheme._Interface = reader.ReadTypeDefOrRef(rowsNumbers);
            return scheme;
        }
        public uint Class { get { return _Class; } }
        public uint Interface { get { return _Interface; } }
        internal override TableType TableType { get { return TableType.InterfaceImpl; } }
    }
    /// <summary>
    /// Row of the ManifestResource table.
    /// </summary>
    class ManifestResourceScheme : BaseTableScheme {
        uint _Offset;
        uint _Flags;
        uint _NameIndex;
        uint _Implementation;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            ManifestResourceScheme scheme = new ManifestResourceScheme();
            // Offset and Flags are fixed 4-byte values; only the name and implementation columns
            // vary in width.
            scheme._Offset = reader.ReadUInt32();
            scheme._Flags = reader.ReadUInt32();
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._Implementation = reader.ReadImplementation(rowsNumbers);
            return scheme;
        }
        public uint Flags { get { return _Flags; } }
        public uint Implementation { get { return _Implementation; } }
        public uint NameIndex { get { return _NameIndex; } }
        public uint Offset { get { return _Offset; } }
        internal override TableType TableType { get { return TableType.ManifestResource; } }
    }
    /// <summary>
    /// Row of the MemberRef table: the parent as a MemberRefParent coded index, a name index and a
    /// signature blob index.
    /// </summary>
    class MemberRefScheme : BaseTableScheme {
        uint _Class;
        uint _NameIndex;
        uint _Signature;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            MemberRefScheme scheme = new MemberRefScheme();
            scheme._Class = reader.ReadMemberRefParent(rowsNumbers);
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._Signature = reader.ReadIndexForBlobHeap(heapSize);
            return scheme;
        }
        public uint Class { get { return _Class; } }
        public uint NameIndex { get { return _NameIndex; } }
        public uint Signature { get { return _Signature; } }
        internal override TableType TableType { get { return TableType.MemberRef; } }
    }
    /// <summary>
    /// Row of the MethodDef table, optionally with the method's IL body, local-variable signature
    /// token and exception clauses read from the PE image.
    /// </summary>
    class MethodDefScheme : BaseTableScheme {
        /// <summary>
        /// Values of the low two bits of a body's first header byte that mark a tiny or fat header.
        /// </summary>
        const byte CoreILMethod_TinyFormat = 0x02;
        const byte CoreILMethod_FatFormat = 0x03;
        uint _Rva;
        ushort _ImplFlags;
        ushort _Flags;
        uint _NameIndex;
        uint _Signature;
        uint _ParamList;
        /// <summary>
        /// Stays null when the body is not loaded or its code size is 0.
        /// </summary>
        byte[] _MethodBody;
        /// <summary>
        /// Stays 0 for tiny bodies, which carry no such token.
        /// </summary>
        uint _LocalVariablesToken;
        /// <summary>
        /// Created only when at least one exception clause is found; otherwise it stays null.
        /// </summary>
        List<ExceptionHandlerData> _ExceptionHanlders;
        /// <summary>
        /// The helpers below write into the row passed to them, not into this instance, because
        /// this instance only acts as the factory.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            MethodDefScheme scheme = new MethodDefScheme();
            scheme._Rva = reader.ReadUInt32();
            scheme._ImplFlags = reader.ReadUInt16();
            scheme._Flags = reader.ReadUInt16();
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._Signature = reader.ReadIndexForBlobHeap(heapSize);
            // All table columns are read first; any body reading that follows uses the image
            // reader.
            scheme._ParamList = reader.ReadTableIndex(TableType.Param, rowsNumbers);
            // Bodies are read for every method when LoadMethodsOption.Load is set, and otherwise
            // only for methods named ".cctor". If no MetaData is available, the name falls back to
            // an empty string, which never matches.
            if (LoadMethodsOption.Load || (LoadMethodsOption.MetaData?.GetStringsHeapRow(scheme._NameIndex) ?? String.Empty) == ".cctor")
                ReadMethodBody(scheme, reader);
            return scheme;
        }
        /// <summary>
        /// Chooses the header format from the first body byte. Only the value 3 in the low two bits
        /// selects the fat reader; 0, 1 and 2 all go down the tiny path.
        /// </summary>
        internal void ReadAnyMethod(MethodDefScheme methodRow, ByteReader peReader) {
            byte firstByte = peReader.ReadByte();

            if ((firstByte & 0x3) == CoreILMethod_FatFormat)
                ReadFatMethod(peReader, methodRow);
            else
                ReadTinyMethod(peReader, methodRow, firstByte);

        }
        /// <summary>
        /// Reads the body of methodRow through the PE image's reader and never through the table
        /// reader.
        /// </summary>
        private void ReadMethodBody(MethodDefScheme methodRow, ByteReader reader) {
            PEImage image = reader.PEImage;
            if (image == null) return;
            ByteReader peReader = image.Reader;
            if (peReader == null || methodRow == null) return;
            // The position is saved before any move so the finally block can return the image
            // reader to where it was.
            int currentPosition = peReader.Position;
            // An RVA of 0 means the row points at no body, so nothing is read.
            if (methodRow.Rva == 0) return;
            // Gives up quietly when the RVA cannot be mapped into the image.
            if (!peReader.SetRVAPosition(methodRow.Rva, image)) return;
            // Methods carrying the PInvoke implementation flag are not parsed as IL bodies.
            if (CorMethodAttr.IsMdPinvokeImpl(methodRow.Flags)) return;
            try {
                ReadAnyMethod(methodRow, peReader);
            }
            finally {
                peReader.SetPosition(currentPosition);
            }
        }
        /// <summary>
        /// Reads a fat header, the code bytes and, if flagged, the trailing data sections.
        /// </summary>
        private void ReadFatMethod(ByteReader reader, MethodDefScheme methodRow) {

            // Steps back one byte because ReadAnyMethod already consumed the first header byte,
            // which is also the low byte of the 2-byte flags field.
            reader.SetPosition(reader.Position - 1);
            ushort flags = reader.ReadUInt16();
            ushort stackSize = reader.ReadUInt16();
            // The code size is taken as a 4-byte value and cast to int for ReadBytes.
            int methodSize = (int)reader.ReadUInt32();
            methodRow._LocalVariablesToken = reader.ReadUInt32();

            ReadMethodBytes(reader, methodSize, methodRow);

            // Bit 0x8 of the header flags causes a data section to be read after the code bytes.
            if ((flags & 0x8) == 0x8)
                ReadMethodDataSection(reader, methodRow);
        }
        /// <summary>
        /// Reads one data section and recurses while each section's flag byte has bit 0x80 set, so
        /// chained sections add their clauses to the same list.
        /// </summary>
        private void ReadMethodDataSection(ByteReader reader, MethodDefScheme methodRow) {
            // Skips the padding that GetPaddingBytes computes for the current position, so the
            // section starts where that method places it.
            int paddedBytes = reader.GetPaddingBytes(reader.Position);
            reader.AdjustPosition(paddedBytes);
            byte flags = reader.ReadByte();
            // Bit 0x40 selects the layout with 4-byte clause fields; otherwise the 1- and 2-byte
            // layout is used.
            if ((flags & 0x40) == 0x40)
                ReadFatMethodSection(reader, methodRow);
            else
                ReadSmallMethodSection(reader, methodRow);

            if ((flags & 0x80) == 0x80) {
                ReadMethodDataSection(reader, methodRow);
            }

        }
        private void ReadFatMethodSection(ByteReader reader, MethodDefScheme methodRow) {
            // Steps back over the flag byte so it is re-read as the low byte of a 4-byte value,
            // whose upper 3 bytes form the section size.
            reader.AdjustPosition(-1);
            int secSize = reader.ReadInt32();
            // Shifting right by 8 drops the flag byte. The 4-byte section header is subtracted,
            // and each clause is six 4-byte reads, or 24 bytes. For example, a size of 52 gives
            // (52 - 4) / 24 = 2 clauses.
            int numberOfSEHs = ((secSize >> 8) - 4) / 24;
            // The list is shared across chained sections, so it is created only once and only when
            // a clause exists.
            if (numberOfSEHs > 0 && methodRow._ExceptionHanlders == null)
                methodRow._ExceptionHanlders = new List<ExceptionHandlerData>();
            for (int i = 0; i < numberOfSEHs; i++) {
                ExceptionHandlerData eHandler = new ExceptionHandlerData();
                uint flags = reader.ReadUInt32();
                eHandler.Type = GetExceptionTypeFromFlags(flags);
                eHandler.TryOffset = reader.ReadUInt32();
                eHandler.TryLength = reader.ReadUInt32();
                eHandler.HandlerOffset = reader.ReadUInt32();
                eHandler.HandlerLength = reader.ReadUInt32();
                eHandler.ExceptionClassTokenOrFilterOffset = reader.ReadUInt32();
                methodRow._ExceptionHanlders.Add(eHandler);
            }
        }
        /// <summary>
        /// Bits are tested in a fixed order, so a value with several bits set takes the first
        /// match. Flags of 0 give a typed clause.
        /// </summary>
        ExceptionHandlerType GetExceptionTypeFromFlags(uint flags) {
            if ((flags & 0x1) == 0x1)
                return ExceptionHandlerType.ExceptionFilterAndHanlderClause;
            if ((flags & 0x2) == 0x2)
                return ExceptionHandlerType.FinallyClause;
            if ((flags & 0x4) == 0x4)
                return ExceptionHandlerType.FaultClause;
            return ExceptionHandlerType.TypedExceptionClause;
        }
        private void ReadSmallMethodSection(ByteReader reader, MethodDefScheme methodRow) {
            // The size byte covers a 4-byte header (the flag byte already read, this byte and 2
            // reserved bytes) plus 12-byte clauses. Each clause is read as 2+2+1+2+1+4 bytes, so a
            // size of 28 gives (28 - 4) / 12 = 2 clauses.
            int numberOfSEHs = (reader.ReadByte() - 4) / 12;
            if (numberOfSEHs > 0 && methodRow._ExceptionHanlders == null)
                methodRow._ExceptionHanlders = new List<ExceptionHandlerData>();
            reader.AdjustPosition(2); // reserved
            for (int i = 0; i < numberOfSEHs; i++) {
                ExceptionHandlerData eHandler = new ExceptionHandlerData();
                // In this layout the clause flags take 2 bytes; they are widened so the same flag
                // decoder serves both layouts.
                uint flags = reader.ReadUInt16();
                eHandler.Type = GetExceptionTypeFromFlags(flags);
                eHandler.TryOffset = reader.ReadUInt16();
                eHandler.TryLength = reader.ReadByte();
                eHandler.HandlerOffset = reader.ReadUInt16();
                eHandler.HandlerLength = reader.ReadByte();
                // The class token or filter offset keeps its full 4 bytes even in this layout.
                eHandler.ExceptionClassTokenOrFilterOffset = reader.ReadUInt32();
                methodRow._ExceptionHanlders.Add(eHandler);
            }
        }
        /// <summary>
        /// In a tiny header the code size sits in the upper six bits. For example, 0x1A has low
        /// bits 2 (tiny) and 0x1A &gt;&gt; 2 = 6 code bytes.
        /// </summary>
        private void ReadTinyMethod(ByteReader reader, MethodDefScheme methodRow, byte headerByte) {
            int methodSize = headerByte >> 2;
            ReadMethodBytes(reader, methodSize, methodRow);
        }
        private void ReadMethodBytes(ByteReader reader, int methodSize, MethodDefScheme methodRow) {
            // A zero size leaves MethodBody null rather than an empty array.
            if (methodSize == 0) return;
            methodRow._MethodBody = reader.ReadBytes(methodSize);
        }
        public ushort Flags { get { return _Flags; } }
       public ushort ImplFlags { get { return _ImplFlags; } }
        public uint NameIndex { get { return _NameIndex; } }
        public uint ParamList { get { return _ParamList; } }
        public uint Rva { get { return _Rva; } }
        public uint Signature { get { return _Signature; } }
        internal override TableType TableType { get { return TableType.MethodDef; } }

        public uint LocalVariablesToken { get { return _LocalVariablesToken; } }
        public byte[] MethodBody { get { return _MethodBody; } }
        public List<ExceptionHandlerData> ExceptionHandlers { get { return _ExceptionHanlders; } }
    }
    /// <summary>
    /// The MethodImpl table is skipped. Each row is a TypeDef index plus two MethodDefOrRef coded
    /// indexes, counted separately below.
    /// </summary>
    class MethodImplScheme : BaseTableScheme {
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            uint result = reader.GetTableIndexSize(TableType.TypeDef, rowsNumbers);
            result += reader.GetMethodDefOrRefSize(rowsNumbers);
            result += reader.GetMethodDefOrRefSize(rowsNumbers);
            return result;
        }
        public override bool IsSkipped { get { return true; } }
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return null;
        }
        internal override TableType TableType { get { return TableType.MethodImpl; } }
    }
    class MethodPtrScheme : BaseTableScheme {
        public override uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return 0;
        }
        public override bool IsSkipped { get { return true; } }
        public override bool IsNullSheme { get { return true; } }
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            return null;
        }
        internal override TableType TableType { get { return TableType.MethodPtr; } }
    }
    /// <summary>
    /// Row of the MethodSemantics table: the semantics value, the MethodDef row of the accessor,
    /// and the associated member as a HasSemantic coded index.
    /// </summary>
    class MethodSemanticsScheme : BaseTableScheme {
        ushort _Semantics;
        uint _Method;
        uint _Association;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if (reader == null)
                return null;
            MethodSemanticsScheme scheme = new MethodSemanticsScheme();
            scheme._Semantics = reader.ReadUInt16();
            scheme._Method = reader.ReadTableIndex(TableType.MethodDef, rowsNumbers);
            scheme._Association = reader.ReadHasSemantic(rowsNumbers);
            return scheme;
        }
        public uint Association { get { return _Association; } }
        public uint Method { get { return _Method; } }
        public ushort Semantics { get { return _Semantics; } }
        internal override TableType TableType { get { return TableType.MethodSemantics; } }
    }
}
