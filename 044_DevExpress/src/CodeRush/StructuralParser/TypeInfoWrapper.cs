/*
 * Pairs a metadata type with the nested types collected for it during indexing. The list is
 * created on the first AddNestedType call; NestedTypes returns null until then and a new array
 * copy on each call after.
 */
using System.Collections;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.CodeRush.StructuralParser
{
    internal class TypeInfoWrapper
    {
        ArrayList _NestedTypes;
        public readonly ITypeInfo Type;

        public TypeInfoWrapper(ITypeInfo type)
        {
            this.Type = type;
        }

        public void AddNestedType(ITypeInfo type)
        {
            if (this._NestedTypes == null)
                this._NestedTypes = new ArrayList();
            this._NestedTypes.Add(type);
        }

        public ITypeInfo[] NestedTypes
        {
            get
            {
                if (this._NestedTypes == null)
                    return null;
                return (ITypeInfo[])this._NestedTypes.ToArray(typeof(ITypeInfo));
            }
        }
    }
}
