/*
 * Two metadata wrappers for methods. MethodInfo1 answers every generic question with fixed
 * non-generic values. MethodInfo2 reads generic parameter tokens from its table row on first use,
 * caches them, and derives its generic flags and display text from them. Clone on either class
 * returns a MethodInfo2 bound to the given type, so a cloned MethodInfo1 gains the generic-aware
 * behavior.
 */
using System;
using System.Text;
using DevExpress.CodeRush.Common;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info
{
	internal class MethodInfo1 : MethodInfo
	{
		public MethodInfo1(MetaDataScope scope, uint token, TypeInfo type) : base(scope, token, type) { }
		public MethodInfo1(MetaDataScope scope, MetaDataTableRow row, TypeInfo type) : base(scope, row, type) { }

		internal override MemberInfo Clone(TypeInfo type)
		{
			return new MethodInfo2(this.Scope, this.Row, type);
		}
		#region Generic Parameters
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
		public override ITypeInfo[] GenericArguments
		{
			get { return MemoryHelper.EmptyTypeArray; }
		}
		public override int GenericArgumentsCount
		{
			get { return 0; }
		}
		#endregion
	}
	internal class MethodInfo2 : MethodInfo
	{
		private GenericParamInfo[] m_GenericArguments;
		public MethodInfo2(MetaDataScope scope, uint token, TypeInfo type)
			: base(scope, token, type)
		{ }
		public MethodInfo2(MetaDataScope scope, MetaDataTableRow row, TypeInfo type)
			: base(scope, row, type)
		{ }
		/// <summary>
		/// Builds one GenericParamInfo per token in the row, in row order, all resolved against
		/// this method's Module; an empty token array yields an empty array, which makes IsGeneric
		/// false.
		/// </summary>
		private void LoadGenericArguments()
		{
			uint[] args = this.Row.GenericArguments;
			int length = args.Length;
			this.m_GenericArguments = new GenericParamInfo[length];
			for (int i = 0; i < length; i++)
			{
				this.m_GenericArguments[i] = new GenericParamInfo(this.Scope, args[i], this.Module);
			}
		}

		internal override MemberInfo Clone(TypeInfo type)
		{
			return new MethodInfo2(this.Scope, this.Row, type);
		}
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options)
		{
			if (this.IsGeneric)
			{
				var name = this.Name;
				// Drops a backtick arity suffix, e.g. "Map`2" becomes "Map"; because the test is
				// index > 0, a name that starts with a backtick or has none is kept whole.
				var index = name.LastIndexOf('`');
				if (index > 0)
				{
					name = name.Substring(0, index);
				}
				builder.Append(name);
				builder.Append('<');
				var args = this.GenericArguments;
				var count = args.Length;
				// Arguments are comma-separated with no space, so two arguments give "<T,U>", and
				// the signature text follows the closing bracket.
				if (count > 0)
				{
					((IDisplayableItem)args[0]).BuildDisplayText(builder, options);
				}
				if (count > 1)
				{
					for (int i = 1; i < count; i++)
					{
						builder.Append(',');
						((IDisplayableItem)args[i]).BuildDisplayText(builder, options);
					}
				}
				builder.Append('>');
				((IDisplayableItem)this.Signature).BuildDisplayText(builder, options);
			}
			else
			{
				base.BuildDisplayText(builder, options);
			}
		}

		#region Generic Parameters
		public override bool IsGeneric
		{
			get { return this.GenericArguments.Length > 0; }
		}
		public override bool IsGenericDefinition
		{
			get { return IsGeneric; }
		}
		public override bool HasGenericParameters
		{
			get
			{
				// Constructors and type initializers report no generic parameters, even when their
				// parent type has them.
				if (this.IsConstructor || this.IsTypeInitializer)
				{
					return false;
				}
				if (this.ParentType != null && this.ParentType.HasGenericParameters)
				{
					return true;
				}
				foreach (ITypeInfo type in this.GenericArguments)
				{
					if (type.HasGenericParameters)
					{
						return true;
					}
				}
				return false;
			}
		}
		public override ITypeInfo[] GenericArguments
		{
			get
			{
				// Loaded once and cached, so later reads return the same array.
				if (this.m_GenericArguments == null)
				{
					this.LoadGenericArguments();
				}
				return this.m_GenericArguments;
			}
		}
		public override int GenericArgumentsCount
		{
			get
			{
				var args = this.GenericArguments;
				if (args == null)
				{
					return 0;
				}
				return args.Length;
			}
		}
		#endregion
	}
}
