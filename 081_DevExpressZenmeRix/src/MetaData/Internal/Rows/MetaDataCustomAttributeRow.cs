/*
 * Loads a CustomAttribute row and registers some attribute kinds with the scope as it loads.
 * LoadData decodes the parent and constructor tokens and the value blob and takes the name from
 * the scope. When the constructor is a MethodDef or MemberRef, it passes that rid to the scope's
 * IsInternalVisibileToAttribute, IsXmlnsDefinitionAttribute and IsXmlnsPrefixAttribute checks.
 * Arguments are parsed only on the first read of Arguments, with the constructor's MethodSig
 * guiding the fixed arguments before the named ones.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.AssemblyParser;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
    internal class MetaDataCustomAttributeRow : MetaDataTableRow {
        #region Private fields
        uint m_Parent;
        uint m_Type;
        byte[] m_Blob;
        CustomAttributeArgument[] m_Arguments;
        string _FullName;
        #endregion
        public MetaDataCustomAttributeRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer) {
        }

        /// <summary>
        /// Returns the constructor's signature blob from the MethodDef or MemberRef row that the
        /// Type token points at. A missing row, or a MethodDef row whose Parameters is null, gives
        /// null; any other token type throws MetaDataException.
        /// </summary>
        protected byte[] GetSignatureBlob() {
            uint type = Type;
            uint tableType = MetaDataToken.TypeFromToken(type);
            switch(tableType) {
                case MetaDataToken.mdtMethodDef: // MdtMethodDef
                    MetaDataMethodDefRow methodDefRow = Scope.FindRowByToken(type) as MetaDataMethodDefRow;        
                    if(methodDefRow == null || methodDefRow.Parameters == null)
                        return null;
                    return methodDefRow.Blob;

                case MetaDataToken.mdtMemberRef: // MdtMemberRef
                    MetaDataMemberRefRow memberRefRow = Scope.FindRowByToken(type) as MetaDataMemberRefRow;
                    if(memberRefRow == null)
                        return null;
                    return memberRefRow.Blob;
                default: throw new MetaDataException("Invalid custom attribute type.");
            }
        }
        /// <summary>
        /// A null blob gives a null signature, which is passed straight on to
        /// ReadCustomAttributeArguments.
        /// </summary>
        MethodSig GetSignature() {
            byte[] blob = GetSignatureBlob();
            if(blob == null)
                return null;
            SignatureParser parser = SignatureParser.New(blob);
            MethodSig result = parser.ReadMethodSig(this);
            SignatureParser.Release(parser);
            return result;
        }
        /// <summary>
        /// Fixed arguments come before named ones in the result. The parser is released in the
        /// finally block even if reading throws, and in that case m_Arguments stays null, so the
        /// next read tries again.
        /// </summary>
        protected void LoadArguments() {
            SignatureParser parser = SignatureParser.New(m_Blob);
            try {
                List<CustomAttributeArgument> list = new List<CustomAttributeArgument>();
                CustomAttributeArgument[] fixedArguments = parser.ReadCustomAttributeArguments(GetSignature());
                if(fixedArguments != null)
                    list.AddRange(fixedArguments);
                CustomAttributeArgument[] customArguments = parser.ReadCustomAttributeNamedArguments(this);
                if(customArguments != null)
                    list.AddRange(customArguments);
                m_Arguments = list.ToArray();
            }
            finally {
                SignatureParser.Release(parser);
            }
        }
        internal override void LoadData() {
            CustomAttributeScheme _CustomAttributeScheme = GetRowData(TableType.CustomAttribute) as CustomAttributeScheme;

            uint parent = _CustomAttributeScheme.Parent;
            m_Parent = MetaDataToken.TokenFromCodedToken(parent, TableColumnType.iHasCustomAttribute);

            uint type = _CustomAttributeScheme.Type;
            m_Type = MetaDataToken.TokenFromCodedToken(type, TableColumnType.iCustomAttributeType);

            uint value = _CustomAttributeScheme.Value;
            m_Blob = GetBlobHeapItem(value);
            TableStream tableStream = Scope.MetaData.TableStream;

            // The raw coded Type column value is passed here, not the decoded m_Type token.
            _FullName = Scope.GetAttributeNameFromInvisibleMember(type);
            uint attributeType = MetaDataToken.TypeFromToken(m_Type);

            if (attributeType == MetaDataToken.mdtMemberRef || attributeType == MetaDataToken.mdtMethodDef) {
                uint attributeRid = MetaDataToken.RidFromToken(m_Type);                
                AddInvisibleToAttributeNameIfNeeded(attributeRid);
                AddXmlnsDefinitionAttributeParamsIfNeeded(attributeRid);              
                AddXmlnsPrefixAttributeIfNeeded(attributeRid);
                
            }
        }
        void AddXmlnsDefinitionAttributeParamsIfNeeded(uint rid) {
            if(!Scope.IsXmlnsDefinitionAttribute(rid))
                return;
            Scope.AddXmlNamespace(this);
        }
        void AddXmlnsPrefixAttributeIfNeeded(uint rid) {
            if(!Scope.IsXmlnsPrefixAttribute(rid))
                return;
            Scope.AddXmlPrefix(this);
        }
        void AddInvisibleToAttributeNameIfNeeded(uint rid) {
            if (!Scope.IsInternalVisibileToAttribute(rid))
                return;
            SetAssemblyName();
        }
        /// <summary>
        /// Returns the size of a compressed length prefix from its first byte: a clear top bit
        /// means 1 byte, top bits 10 mean 2, and anything else means 4. For 0x05 it returns 1; for
        /// 0x81 it returns 2.
        /// </summary>
        int SkipBytesCount(byte val) {
            if ((val & 0x80) == 0) return 1;
            else if ((val & 0x40) == 0) return 2;
            else return 4;
        }
        void SetAssemblyName() {
            StringBuilder sb = new StringBuilder();
            // The blob starts with a two-byte prolog, so the string's length prefix is at index 2;
            // for a blob 01 00 05 ..., the prefix takes 1 byte and the text starts at index 3.
            int startIndex = SkipBytesCount(m_Blob[2]) + 2;
            // Each byte becomes one char, so only single-byte characters come through as written;
            // reading stops at the first comma or zero byte, keeping only the text before any
            // comma.
            for (int i = startIndex; i < m_Blob.Length; i++) {
                byte code = m_Blob[i];
                char character = (char)code;
                if (character == ',' || character == '\0')
                    break;
                sb.Append(character);
            }
            string result = sb.ToString();
            if (result == null)
                return;
            Scope.AddFriendAssemblyName(result.Trim());
        }
        #region Public properties
        public uint Parent {
            get { return m_Parent; }
        }
        public uint Type {
            get { return m_Type; }
        }
        public byte[] Blob {
            get { return m_Blob; }
        }
        public CustomAttributeArgument[] Arguments {
            // Parsed lazily; a successful parse leaves a non-null array, even an empty one, so the
            // parse happens once.
            get {
                if(m_Arguments == null)
                    LoadArguments();
                return m_Arguments;
            }
        }
        public string FullName {
            get { return _FullName; }
        }
        #endregion
    }
}
