/*
 * Describes a type definition whose generic arguments are read from its metadata row. Whether the
 * type is generic is decided by a backtick in its name, and that answer is cached. The argument
 * list is built lazily the first time GenericArguments is read. GetGenericParameter,
 * HasGenericParameters and GenericArgumentsCount all go through that property, so they share one
 * load. BuildDisplayText renders generic types as Name<args> and hands other types to the base
 * class.
 */
using System;
using System.Text;
using System.Reflection;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info
{
    internal class TypeDefInfo2 : TypeDefInfo
    {
        public TypeDefInfo2(MetaDataScope scope, uint token, ModuleInfo module)
            : base(scope, token, module)
        {
        }

        public TypeDefInfo2(MetaDataScope scope, MetaDataTableRow row, ModuleInfo module)
            : base(scope, row, module)
        {
        }

        /// <summary>
        /// Null until GenericArguments first calls LoadGenericArguments. After that it holds one
        /// entry per token, and it may be an empty array.
        /// </summary>
        private GenericParamInfo[] m_GenericArguments;

        private void LoadGenericArguments()
        {
            uint[] garr = this.Row.GenericArguments;
            int args = garr.Length;
            this.m_GenericArguments = new GenericParamInfo[args];
            if (args == 0)
                return;

            // Each token in the row's list becomes one GenericParamInfo, kept in the same order
            // and using this type's scope and module.
            for (int i = 0; i < args; i++)
                this.m_GenericArguments[i] = new GenericParamInfo(Scope, garr[i], Module);
        }

        public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options)
        {
            if (IsGeneric)
            {
                if ((options & DisplayTextOptions.QualifyNames) == DisplayTextOptions.QualifyNames)
                {
                    builder.Append('[');
                    Assembly.BuildDisplayText(builder, options);
                    builder.Append(']');
                }

                string name;
                if ((options & DisplayTextOptions.FullNames) == DisplayTextOptions.FullNames)
                    name = this.FullName;
                else
                    name = this.Name;

                // Strips the arity suffix. For "Pair`2", indexOf is 4, which leaves "Pair". A name
                // with no backtick, or with one only at position 0, is left unchanged.
                int indexOf = name.LastIndexOf('`');
                if (indexOf > 0)
                    name = name.Substring(0, indexOf);

                builder.Append(name);

                builder.Append('<');

                ITypeInfo[] genericArguments = this.GenericArguments;
                int gCount = genericArguments.Length;

                // Arguments are separated by commas with no space. Each one renders itself with
                // the same options, so two arguments give Pair<A,B>. With no arguments the output
                // still ends in <>.
                if (gCount > 0)
                    ((IDisplayableItem)genericArguments[0]).BuildDisplayText(builder, options);

                if (gCount > 1)
                {
                    for (int i = 1; i < gCount; ++i)
                    {
                        builder.Append(',');
                        ((IDisplayableItem)genericArguments[i]).BuildDisplayText(builder, options);
                    }
                }

                builder.Append('>');
            }
            else
            {
                base.BuildDisplayText(builder, options);
            }
        }

        public override ITypeInfo GetGenericParameter(int index)
        {
            // Reading GenericArguments here triggers the lazy load, so m_GenericArguments is
            // filled before it is indexed.
            if (index < 0 || index >= this.GenericArguments.Length)
                throw new ArgumentOutOfRangeException("index", index, "Argument out of range.");

            return this.m_GenericArguments[index];
        }

        public override ITypeInfo GenericDefinition
        {
            get { return null; }
        }

        /// <summary>
        /// Computed on the first read, then reused for every later read.
        /// </summary>
        private bool? _IsGeneric;
        public override bool IsGeneric
        {
            get
            {
                if (!_IsGeneric.HasValue)
                    _IsGeneric = Name.IndexOf('`') >= 0;
                return _IsGeneric.Value;
            }
        }

        public override bool IsGenericDefinition
        {
            get
            {
                // A nested type with no backtick of its own still counts when its enclosing type
                // is a generic definition. This check repeats up the parent chain.
                return this.IsGeneric || (!this.IsGeneric && this.IsNested && this.ParentType.IsGenericDefinition);
            }
        }

        public override bool HasGenericParameters
        {
            get
            {
                // Returns true as soon as any argument reports parameters, and false for an empty
                // list.
                foreach (ITypeInfo t in GenericArguments)
                    if (t.HasGenericParameters)
                        return true;

                return false;
            }
        }

        public override ITypeInfo[] GenericArguments
        {
            get
            {
                if (this.m_GenericArguments == null)
                    this.LoadGenericArguments();

                return this.m_GenericArguments;
            }
        }

        public override int GenericArgumentsCount
        {
            get
            {
                ITypeInfo[] args = this.GenericArguments;
                if (args == null)
                    return 0;
                else
                    return args.Length;
            }
        }
    }
}
