/*
 * Describes a type definition that is not generic. Every generic query answers with a fixed value:
 * null for the parameter and definition lookups, false for the three flags, zero for the count,
 * and the shared empty type array for the arguments.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal.Info
{
    internal class TypeDefInfo1 : TypeDefInfo
    {
        public TypeDefInfo1(MetaDataScope scope, uint token, ModuleInfo module)
            : base(scope, token, module)
        {
        }

        public TypeDefInfo1(MetaDataScope scope, MetaDataTableRow row, ModuleInfo module)
            : base(scope, row, module)
        {
        }

        /// <summary>
        /// Returns null for any index, including negative ones, instead of throwing.
        /// </summary>
        public override ITypeInfo GetGenericParameter(int index)
        {
            return null;
        }

        public override ITypeInfo GenericDefinition
        {
            get { return null; }
        }

        public override bool IsGeneric
        {
            get { return false; }
        }

        public override bool IsGenericDefinition
        {
            get { return false; }
        }

        public override bool HasGenericParameters
        {
            get { return false; }
        }

        /// <summary>
        /// This returns a shared empty array rather than null, so callers can loop over it or read
        /// its Length without a null check.
        /// </summary>
        public override ITypeInfo[] GenericArguments
        {
            get { return MemoryHelper.EmptyTypeArray; }
        }

        public override int GenericArgumentsCount
        {
            get { return 0; }
        }
    }
}
