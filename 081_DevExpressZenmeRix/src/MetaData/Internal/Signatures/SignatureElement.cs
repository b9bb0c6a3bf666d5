/*
 * Base for signature elements that parse themselves from a SignatureParser when constructed and
 * then render display text. The public constructor rejects null arguments, stores the owner, and
 * only then calls the subclass's Parse, so Parse can already reach Owner and Scope. The owner also
 * supplies the parent type used by subclasses.
 */
using System;
using System.Text;

using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
  internal abstract class SignatureElement : BaseObject, IMetaDataScopeItem, IMetaDataSignature, IDisplayableItem {
    private IMetaDataScopeItem m_Owner;

    public SignatureElement(IMetaDataScopeItem owner, SignatureParser parser) {
      if(owner == null) {
        throw new ArgumentNullException("owner");
      }
      if(parser == null) {
        throw new ArgumentNullException("parser");
      }
      m_Owner = owner;
      // Parse runs before derived constructor bodies, so it cannot rely on fields those bodies
      // set.
      Parse(parser);
    }

    /// <summary>
    /// Leaves the owner null and skips parsing; Scope fails until SetOwner is called.
    /// </summary>
    protected SignatureElement() {
    }

    protected abstract void Parse(SignatureParser parser);
    protected abstract void BuildDisplayText(StringBuilder builder, DisplayTextOptions options);

    /// <summary>
    /// A member reference counts only when its parent is a type; any other owner yields null.
    /// </summary>
    protected ITypeInfo GetParentType() {
      ITypeInfo result = null;
      if(Owner is ITypeInfo) {
        result = (ITypeInfo)Owner;
      } else if(Owner is IMemberInfo) {
        result = ((IMemberInfo)Owner).ParentType;
      } else if(Owner is IMemberRefInfo) {
        result = ((IMemberRefInfo)Owner).Parent as ITypeInfo;
      }
      return result;
    }

    protected void SetOwner(IMetaDataScopeItem owner) {
      m_Owner = owner;
    }

    internal IMetaDataScopeItem Owner { get { return m_Owner; } }
    internal MetaDataScope Scope { get { return (MetaDataScope)m_Owner.Scope; } }

    #region IDisplayableItem
    void IDisplayableItem.BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
      BuildDisplayText(builder, options);
    }
    #endregion

    #region IMetaDataSignature Members
    IMetaDataScope IMetaDataScopeItem.Scope {
      get { return m_Owner.Scope; }
    }

    public string GetDisplayText() {
      return GetDisplayText(DisplayTextOptions.None);
    }

    public string GetDisplayText(DisplayTextOptions options) {
      StringBuilder builder = MemoryHelper.RequestStringBuilder();
      try {
        BuildDisplayText(builder, options);
        // The string is taken before the finally block returns the builder to the pool.
        return builder.ToString();
      } finally {
        MemoryHelper.ReleaseStringBuilder(builder);
      }
    }
    #endregion
  }
}
