/*
 * Wraps one MemberRef metadata row. The constructor resolves the row from the token and links the
 * row back to this object. The parent and the signature are resolved on first access and then
 * cached in fields. The table of the parent token decides whether it resolves to a type or to a
 * module reference, and that parent supplies the assembly when it is an assembly item. Member
 * lookup is handed to MemberRefHelper, using either a type the caller gives or the resolved
 * parent.
 */
using System.Text;

using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info
{
    internal class MemberRefInfo : ModuleItem, IMemberRefInfo
    {

        public MemberRefInfo(MetaDataScope scope, uint token, ModuleInfo module)
            : base(scope, token, module)
        {
            // The cast assumes the token belongs to the MemberRef table, and ParentInfo links the
            // row back to this wrapper.
            m_Row = (MetaDataMemberRefRow)Scope.FindRowByToken(Token);
            m_Row.ParentInfo = this;
        }


        MetaDataMemberRefRow m_Row;
        BaseInfo m_Parent;
        SignatureElement m_Signature;
        TypeInfo m_Owner;

        private void LoadParent()
        {
            // The table part of the parent token selects how it is resolved. A parent from a table
            // not listed here leaves m_Parent null, so Parent returns null and tries again on each
            // access.
            switch (MetaDataToken.TypeFromToken(m_Row.Parent))
            {
                case MetaDataToken.mdtTypeDef:
                case MetaDataToken.mdtTypeRef:
                case MetaDataToken.mdtTypeSpec:
                    {
                        m_Parent = Module.GetType(m_Row.Parent);
                        break;
                    }
                case MetaDataToken.mdtModuleRef:
                    {
                        m_Parent = Module.GetModuleReference(m_Row.Parent);
                        break;
                    }
                case MetaDataToken.mdtMethodDef:
                    throw new MetaDataException(
                        "MethodDef tokens not understood as parent of MemberRef.");
            }
        }

        private void LoadSignature()
        {
            if (m_Signature != null)
                return;
            // The blob is parsed once, and the result is kept in m_Signature so later reads of
            // Signature skip parsing.
            SignatureParser parser = SignatureParser.New(m_Row.Blob);
            m_Signature = parser.ReadMemberRefSig(this);
            SignatureParser.Release(parser);
        }

        #region public Properties
        internal SignatureElement Signature
        {
            get
            {
                if (m_Signature == null)
                    LoadSignature();
                return m_Signature;
            }
        }
        #endregion
        #region public Methods

        public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options)
        {
            builder.Append(m_Row.Name);
            // Field signatures get a " : " separator between the name and the type text. A method
            // signature's text follows the name directly.
            if (Signature is FieldSig)
                builder.Append(" : ");
            ((IDisplayableItem)Signature).BuildDisplayText(builder, options);
        }
        #endregion

        #region IMemberRef Members

        public IMemberInfo GetMemberInfo(ITypeInfo parentType)
        {
            return MemberRefHelper.GetMemberByMemberRef(this, parentType) as IMemberInfo;
        }

        public IMemberInfo GetMemberInfo()
        {
            // Parent resolves to a type only for TypeDef, TypeRef or TypeSpec parents. A
            // module-reference parent passes null as the type.
            return MemberRefHelper.GetMemberByMemberRef(this, Parent as ITypeInfo) as IMemberInfo;
        }

        #endregion

        #region IMemberRefInfo Members

        public override string Name
        {
            get
            {
                return m_Row.Name;
            }
        }

        public IMetaDataInfo Parent
        {
            get
            {
                if (m_Parent == null)
                    LoadParent();
                return m_Parent;
            }
        }
        internal void SetOwner(TypeInfo owner)
        {
            m_Owner = owner;
        }

        #endregion

        #region IMemberRefInfo Members

        IMetaDataSignature IMemberRefInfo.Signature
        {
            get { return this.Signature; }
        }

        #endregion

        protected override IAssemblyInfo GetAssembly()
        {
            // A parent that is an assembly item supplies the assembly. Otherwise the base class
            // decides.
            IAssemblyItem parentItem = Parent as IAssemblyItem;
            if (parentItem == null)
                return base.GetAssembly();
            else
                return parentItem.Assembly;
        }
        internal override int GetTotalMemory()
        {
            int size = base.GetTotalMemory();
            // Only a signature that has already been parsed is counted, so reading the size never
            // triggers parsing.
            if (m_Signature != null)
                size += m_Signature.GetTotalMemory();
            return size;
        }

    }
}
