namespace DevExpress.CodeRush.Formatting.Core {
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using Microsoft.FSharp.Collections;
	using Microsoft.FSharp.Core;

	/// <summary>
	/// Defines trivia providers for tokens.
	/// </summary>
	[Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[CompilationMapping(SourceConstructFlags.SumType)]
	public sealed class BeforeTokenSpaceOption : IEquatable<BeforeTokenSpaceOption>, IStructuralEquatable, IComparable<BeforeTokenSpaceOption>, IComparable, IStructuralComparable {
		/// <summary>
		/// Factory for the only union case. The constructor is internal, so code outside this
		/// assembly creates instances only through this method.
		/// </summary>
		[CompilationMapping(SourceConstructFlags.UnionCase, 0)]
		public static BeforeTokenSpaceOption NewBeforeMethodCallParentheses(BeforeMethodCallParenthesesOption item) {
			return new BeforeTokenSpaceOption(item);
		}

		[DebuggerNonUserCode]
		internal BeforeTokenSpaceOption(BeforeMethodCallParenthesesOption item) {
			// item is stored without a null check. A null item makes GetHashCode,
			// Equals(BeforeTokenSpaceOption) and GetTriviaProviders throw NullReferenceException.
			this.item = item;
		}

		/// <summary>
		/// F# reflection reads this mapping as field 0 of case 0, and together with the SumType
		/// mapping on the class it treats the type as a one-field union.
		/// </summary>
		[CompilationMapping(SourceConstructFlags.Field, 0, 0), DebuggerNonUserCode]
		public BeforeMethodCallParenthesesOption Item {
			[DebuggerNonUserCode]
			get {
				return item;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
		public int Tag {
			[DebuggerNonUserCode]
			get {
				// The union has a single case, so the tag is always 0.
				return 0; 
			}
		}

		/// <summary>
		/// DebuggerDisplay on the class calls this method by name, so renaming it breaks the
		/// debugger view. Its format string is separate from the one ToString uses.
		/// </summary>
		[CompilerGenerated, DebuggerNonUserCode]
		internal object __DebugDisplay() {
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BeforeTokenSpaceOption, string>>(new PrintfFormat<FSharpFunc<BeforeTokenSpaceOption, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly BeforeMethodCallParenthesesOption item;

		/// <summary>
		/// Converts value to string.
		/// </summary>
		/// <returns>String value.</returns>
		public override string ToString() {
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BeforeTokenSpaceOption, string>>(new PrintfFormat<FSharpFunc<BeforeTokenSpaceOption, string>, Unit, string, string, BeforeTokenSpaceOption>("%+A")).Invoke(this);
		}

		public int CompareTo(BeforeTokenSpaceOption obj) {
			// null sorts before any instance, and two nulls compare as equal.
			if (this == null) 
				return obj == null ? 0 : -1;
			else if (obj == null)
				return 1;	
			else {
				var me = this;
				var other = obj;
				return LanguagePrimitives.GenericComparer.Compare(me.item, other.item);
			}
		}

		public int CompareTo(object obj) {
			// A non-null argument of another type throws InvalidCastException here. A null
			// argument passes the cast and returns 1.
			return this.CompareTo((BeforeTokenSpaceOption)obj);
		}

		public int CompareTo(object obj, IComparer comp) {
			// The cast runs before the null checks, so a wrong-typed obj throws
			// InvalidCastException instead of being ordered. A null obj is allowed and yields 1.
			var tupledArg = (BeforeTokenSpaceOption)obj;
			if (this == null)
				return (BeforeTokenSpaceOption)obj == null ? 0 : -1;
			else if ((BeforeTokenSpaceOption)obj == null) {
				return 1;
			}
			else {
				BeforeTokenSpaceOption me = this;
				BeforeTokenSpaceOption other = tupledArg;
				// Orders the items with the supplied comparer, unlike
				// CompareTo(BeforeTokenSpaceOption), which always uses the F# generic comparer.
				return comp.Compare(me.item, other.item);
			}
		}

		/// <summary>
		/// Computes hash code of the value.
		/// </summary>
		/// <param name="comp">Comparer to compute hash code.</param>
		/// <returns>Hash code value.</returns>
		public int GetHashCode(IEqualityComparer comp) {
			if (this != null) {
				int num = 0;
				BeforeTokenSpaceOption _this = this;
				num = 0;
				// num is still 0 here, so both shift terms add nothing and the result is the
				// item's hash plus the constant. For an item hash of 5 this gives -1640531522. The
				// addition wraps on overflow in the default unchecked context.
				num = -1640531527 + (_this.item.GetHashCode(comp) + (num << 6) + (num >> 2));
				return num;
			}
			return 0;
		}

		/// <summary>
		/// Computes hash code of the value.
		/// </summary>
		/// <returns>Hash code value.</returns>
		public sealed override int GetHashCode() {
			// Hashes through F# generic equality. Wrappers that Equals treats as equal must have
			// items whose hashes agree under that comparer.
			return this.GetHashCode((IEqualityComparer)LanguagePrimitives.GenericEqualityComparer);
		}

		/// <summary>
		/// Compares current value with other object.
		/// </summary>
		/// <param name="obj">Object to compare.</param>
		/// <param name="comp">Equality comparer.</param>
		/// <returns>true if objects are equal, otherwise - false.</returns>
		public bool Equals(object obj, IEqualityComparer comp) {
			if (this == null)
				return obj == null;
			else {
				// null or an object of another type yields false. Only the items are compared, and
				// with comp.
				var objCast = obj as BeforeTokenSpaceOption;
				if (objCast == null)
					return false;
				else {
					var me = this;
					var other = objCast;
					return comp.Equals(me.item, other.item);
				}			
			}
		}

		/// <summary>
		/// Compares current value with other value.
		/// </summary>
		/// <param name="obj">Value to compare.</param>
		/// <returns>true if values are equal, otherwise - false.</returns>
		public bool Equals(BeforeTokenSpaceOption obj) {
			if (this == null)
				return obj == null;
			else {
				if (obj == null)
					return false;
				else {
					BeforeTokenSpaceOption me = this;
					BeforeTokenSpaceOption other = obj;
					// Uses the item's own Equals, not a supplied comparer as Equals(object,
					// IEqualityComparer) does.
					return me.item.Equals(other.item);
				}
			}
		}

		/// <summary>
		/// Compares object with this.
		/// </summary>
		/// <param name="obj">Object to compare.</param>
		/// <returns>true if object is equal to this.</returns>
		public sealed override bool Equals(object obj) {
			// null or another type gives false without touching item.
			var objCast = obj as BeforeTokenSpaceOption;
			if (objCast == null)
				return false;
			else
				return this.Equals(objCast);
		}

		public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders {
			get {
				// Forwards to the wrapped option. The F# list is immutable, so callers cannot
				// change it through this property.
				return item.GetTriviaProviders;
			}
		}
	}

	/// <summary>
	/// Defines trivia providers for tokens.
	/// </summary>
	[Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[CompilationMapping(SourceConstructFlags.SumType)]
	public sealed class AfterTokenSpaceOption : IEquatable<AfterTokenSpaceOption>, IStructuralEquatable, IComparable<AfterTokenSpaceOption>, IComparable, IStructuralComparable {
		[CompilationMapping(SourceConstructFlags.UnionCase, 0)]
		public static AfterTokenSpaceOption NewAfterLogicalNotOperator(AfterLogicalNotOperatorOption item) {
			return new AfterTokenSpaceOption(item);
		}

		[DebuggerNonUserCode]
		internal AfterTokenSpaceOption(AfterLogicalNotOperatorOption item) {
			// Same rule as BeforeTokenSpaceOption: no null check, so a null item makes hashing,
			// typed Equals and GetTriviaProviders throw.
			this.item = item;
		}

		[CompilationMapping(SourceConstructFlags.Field, 0, 0), DebuggerNonUserCode]
		public AfterLogicalNotOperatorOption Item {
			[DebuggerNonUserCode]
			get {
				return item;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
		public int Tag {
			[DebuggerNonUserCode]
			get {
				// Single case, so the tag is always 0.
				return 0; 
			}
		}

		/// <summary>
		/// Called by name from the class's DebuggerDisplay, so keep the name in step.
		/// </summary>
		[CompilerGenerated, DebuggerNonUserCode]
		internal object __DebugDisplay() {
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AfterTokenSpaceOption, string>>(new PrintfFormat<FSharpFunc<AfterTokenSpaceOption, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly AfterLogicalNotOperatorOption item;

		/// <summary>
		/// Converts value to string.
		/// </summary>
		/// <returns>String value.</returns>
		public override string ToString() {
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AfterTokenSpaceOption, string>>(new PrintfFormat<FSharpFunc<AfterTokenSpaceOption, string>, Unit, string, string, AfterTokenSpaceOption>("%+A")).Invoke(this);
		}

		public int CompareTo(AfterTokenSpaceOption obj) {
			if (this == null) 
				return obj == null ? 0 : -1;
			else if (obj == null)
				return 1;	
			else {
				var me = this;
				var other = obj;
				return LanguagePrimitives.GenericComparer.Compare(me.item, other.item);
			}
		}

		public int CompareTo(object obj) {
			// A non-null argument of another type throws InvalidCastException. null returns 1.
			return this.CompareTo((AfterTokenSpaceOption)obj);
		}

		public int CompareTo(object obj, IComparer comp) {
			// The cast precedes the null checks, so a wrong-typed obj throws before any ordering.
			var tupledArg = (AfterTokenSpaceOption)obj;
			if (this == null)
				return (AfterTokenSpaceOption)obj == null ? 0 : -1;
			else if ((AfterTokenSpaceOption)obj == null) {
				return 1;
			}
			else {
				AfterTokenSpaceOption me = this;
				AfterTokenSpaceOption other = tupledArg;
				return comp.Compare(me.item, other.item);
			}
		}

		/// <summary>
		/// Computes hash code of the value.
		/// </summary>
		/// <param name="comp">Comparer to compute hash code.</param>
		/// <returns>Hash code value.</returns>
		public int GetHashCode(IEqualityComparer comp) {
			if (this != null) {
				int num = 0;
				AfterTokenSpaceOption _this = this;
				num = 0;
				// num is 0, so this is the item's hash plus the constant, wrapping on overflow.
				num = -1640531527 + (_this.item.GetHashCode(comp) + (num << 6) + (num >> 2));
				return num;
			}
			return 0;
		}

		/// <summary>
		/// Computes hash code of the value.
		/// </summary>
		/// <returns>Hash code value.</returns>
		public sealed override int GetHashCode() {
			return this.GetHashCode((IEqualityComparer)LanguagePrimitives.GenericEqualityComparer);
		}

		/// <summary>
		/// Compares current value with other object.
		/// </summary>
		/// <param name="obj">Object to compare.</param>
		/// <param name="comp">Equality comparer.</param>
		/// <returns>true if objects are equal, otherwise - false.</returns>
		public bool Equals(object obj, IEqualityComparer comp) {
			if (this == null)
				return obj == null;
			else {
				var objCast = obj as AfterTokenSpaceOption;
				if (objCast == null)
					return false;
				else {
					var me = this;
					var other = objCast;
					return comp.Equals(me.item, other.item);
				}			
			}
		}

		/// <summary>
		/// Compares current value with other value.
		/// </summary>
		/// <param name="obj">Value to compare.</param>
		/// <returns>true if values are equal, otherwise - false.</returns>
		public bool Equals(AfterTokenSpaceOption obj) {
			if (this == null)
				return obj == null;
			else {
				if (obj == null)
					return false;
				else {
					AfterTokenSpaceOption me = this;
					AfterTokenSpaceOption other = obj;
					return me.item.Equals(other.item);
				}
			}
		}

		/// <summary>
		/// Compares object with this.
		/// </summary>
		/// <param name="obj">Object to compare.</param>
		/// <returns>true if object is equal to this.</returns>
		public sealed override bool Equals(object obj) {
			var objCast = obj as AfterTokenSpaceOption;
			if (objCast == null)
				return false;
			else
				return this.Equals(objCast);
		}

		public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders {
			get {
				return item.GetTriviaProviders;
			}
		}
	}

	/// <summary>
	/// Defines trivia providers for tokens.
	/// </summary>
	[Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[CompilationMapping(SourceConstructFlags.SumType)]
	public sealed class AroundTokenSpacesOption : IEquatable<AroundTokenSpacesOption>, IStructuralEquatable, IComparable<AroundTokenSpacesOption>, IComparable, IStructuralComparable {
		/// <summary>
		/// The factory name is spelled "Arround", unlike the type. Callers must use it as written.
		/// </summary>
		[CompilationMapping(SourceConstructFlags.UnionCase, 0)]
		public static AroundTokenSpacesOption NewArroundLogicalOperators(AroundLogicalOperatorsOption item) {
			return new AroundTokenSpacesOption(item);
		}

		[DebuggerNonUserCode]
		internal AroundTokenSpacesOption(AroundLogicalOperatorsOption item) {
			// Same rule as the other wrappers: a null item is accepted here and later throws in
			// hashing, typed Equals and GetTriviaProviders.
			this.item = item;
		}

		[CompilationMapping(SourceConstructFlags.Field, 0, 0), DebuggerNonUserCode]
		public AroundLogicalOperatorsOption Item {
			[DebuggerNonUserCode]
			get {
				return item;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
		public int Tag {
			[DebuggerNonUserCode]
			get {
				// Single case, so the tag is always 0.
				return 0; 
			}
		}

		/// <summary>
		/// Called by name from the class's DebuggerDisplay, so keep the name in step.
		/// </summary>
		[CompilerGenerated, DebuggerNonUserCode]
		internal object __DebugDisplay() {
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AroundTokenSpacesOption, string>>(new PrintfFormat<FSharpFunc<AroundTokenSpacesOption, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly AroundLogicalOperatorsOption item;

		/// <summary>
		/// Converts value to string.
		/// </summary>
		/// <returns>String value.</returns>
		public override string ToString() {
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AroundTokenSpacesOption, string>>(new PrintfFormat<FSharpFunc<AroundTokenSpacesOption, string>, Unit, string, string, AroundTokenSpacesOption>("%+A")).Invoke(this);
		}

		public int CompareTo(AroundTokenSpacesOption obj) {
			if (this == null) 
				return obj == null ? 0 : -1;
			else if (obj == null)
				return 1;	
			else {
				var me = this;
				var other = obj;
				return LanguagePrimitives.GenericComparer.Compare(me.item, other.item);
			}
		}

		public int CompareTo(object obj) {
			// A non-null argument of another type throws InvalidCastException. null returns 1.
			return this.CompareTo((AroundTokenSpacesOption)obj);
		}

		public int CompareTo(object obj, IComparer comp) {
			// The cast precedes the null checks, so a wrong-typed obj throws before any ordering.
			var tupledArg = (AroundTokenSpacesOption)obj;
			if (this == null)
				return (AroundTokenSpacesOption)obj == null ? 0 : -1;
			else if ((AroundTokenSpacesOption)obj == null) {
				return 1;
			}
			else {
				AroundTokenSpacesOption me = this;
				AroundTokenSpacesOption other = tupledArg;
				return comp.Compare(me.item, other.item);
			}
		}

		/// <summary>
		/// Computes hash code of the value.
		/// </summary>
		/// <param name="comp">Comparer to compute hash code.</param>
		/// <returns>Hash code value.</returns>
		public int GetHashCode(IEqualityComparer comp) {
			if (this != null) {
				int num = 0;
				AroundTokenSpacesOption _this = this;
				num = 0;
				// num is 0, so this is the item's hash plus the constant, wrapping on overflow.
				num = -1640531527 + (_this.item.GetHashCode(comp) + (num << 6) + (num >> 2));
				return num;
			}
			return 0;
		}

		/// <summary>
		/// Computes hash code of the value.
		/// </summary>
		/// <returns>Hash code value.</returns>
		public sealed override int GetHashCode() {
			return this.GetHashCode((IEqualityComparer)LanguagePrimitives.GenericEqualityComparer);
		}

		/// <summary>
		/// Compares current value with other object.
		/// </summary>
		/// <param name="obj">Object to compare.</param>
		/// <param name="comp">Equality comparer.</param>
		/// <returns>true if objects are equal, otherwise - false.</returns>
		public bool Equals(object obj, IEqualityComparer comp) {
			if (this == null)
				return obj == null;
			else {
				var objCast = obj as AroundTokenSpacesOption;
				if (objCast == null)
					return false;
				else {
					var me = this;
					var other = objCast;
					return comp.Equals(me.item, other.item);
				}			
			}
		}

		/// <summary>
		/// Compares current value with other value.
		/// </summary>
		/// <param name="obj">Value to compare.</param>
		/// <returns>true if values are equal, otherwise - false.</returns>
		public bool Equals(AroundTokenSpacesOption obj) {
			if (this == null)
				return obj == null;
			else {
				if (obj == null)
					return false;
				else {
					AroundTokenSpacesOption me = this;
					AroundTokenSpacesOption other = obj;
					return me.item.Equals(other.item);
				}
			}
		}

		/// <summary>
		/// Compares object with this.
		/// </summary>
		/// <param name="obj">Object to compare.</param>
		/// <returns>true if object is equal to this.</returns>
		public sealed override bool Equals(object obj) {
			var objCast = obj as AroundTokenSpacesOption;
			if (objCast == null)
				return false;
			else
				return this.Equals(objCast);
		}

		public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders {
			get {
				return item.GetTriviaProviders;
			}
		}
	}

	/// <summary>
	/// Defines trivia providers for tokens.
	/// </summary>
	[Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[CompilationMapping(SourceConstructFlags.SumType)]
	public sealed class WithinTokensSpacesOption : IEquatable<WithinTokensSpacesOption>, IStructuralEquatable, IComparable<WithinTokensSpacesOption>, IComparable, IStructuralComparable {
		[CompilationMapping(SourceConstructFlags.UnionCase, 0)]
		public static WithinTokensSpacesOption NewWithinMethodCallParentheses(WithinMethodCallParenthesesOption item) {
			return new WithinTokensSpacesOption(item);
		}

		[DebuggerNonUserCode]
		internal WithinTokensSpacesOption(WithinMethodCallParenthesesOption item) {
			// Same rule as the other wrappers: a null item is accepted here and later throws in
			// hashing, typed Equals and GetTriviaProviders.
			this.item = item;
		}

		[CompilationMapping(SourceConstructFlags.Field, 0, 0), DebuggerNonUserCode]
		public WithinMethodCallParenthesesOption Item {
			[DebuggerNonUserCode]
			get {
				return item;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
		public int Tag {
			[DebuggerNonUserCode]
			get {
				// Single case, so the tag is always 0.
				return 0; 
			}
		}

		/// <summary>
		/// Called by name from the class's DebuggerDisplay, so keep the name in step.
		/// </summary>
		[CompilerGenerated, DebuggerNonUserCode]
		internal object __DebugDisplay() {
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WithinTokensSpacesOption, string>>(new PrintfFormat<FSharpFunc<WithinTokensSpacesOption, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly WithinMethodCallParenthesesOption item;

		/// <summary>
		/// Converts value to string.
		/// </summary>
		/// <returns>String value.</returns>
		public override string ToString() {
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WithinTokensSpacesOption, string>>(new PrintfFormat<FSharpFunc<WithinTokensSpacesOption, string>, Unit, string, string, WithinTokensSpacesOption>("%+A")).Invoke(this);
		}

		public int CompareTo(WithinTokensSpacesOption obj) {
			if (this == null) 
				return obj == null ? 0 : -1;
			else if (obj == null)
				return 1;	
			else {
				var me = this;
				var other = obj;
				return LanguagePrimitives.GenericComparer.Compare(me.item, other.item);
			}
		}

		public int CompareTo(object obj) {
			// A non-null argument of another type throws InvalidCastException. null returns 1.
			return this.CompareTo((WithinTokensSpacesOption)obj);
		}

		public int CompareTo(object obj, IComparer comp) {
			// The cast precedes the null checks, so a wrong-typed obj throws before any ordering.
			var tupledArg = (WithinTokensSpacesOption)obj;
			if (this == null)
				return (WithinTokensSpacesOption)obj == null ? 0 : -1;
			else if ((WithinTokensSpacesOption)obj == null) {
				return 1;
			}
			else {
				WithinTokensSpacesOption me = this;
				WithinTokensSpacesOption other = tupledArg;
				return comp.Compare(me.item, other.item);
			}
		}

		/// <summary>
		/// Computes hash code of the value.
		/// </summary>
		/// <param name="comp">Comparer to compute hash code.</param>
		/// <returns>Hash code value.</returns>
		public int GetHashCode(IEqualityComparer comp) {
			if (this != null) {
				int num = 0;
				WithinTokensSpacesOption _this = this;
				num = 0;
				// num is 0, so this is the item's hash plus the constant, wrapping on overflow.
				num = -1640531527 + (_this.item.GetHashCode(comp) + (num << 6) + (num >> 2));
				return num;
			}
			return 0;
		}

		/// <summary>
		/// Computes hash code of the value.
		/// </summary>
		/// <returns>Hash code value.</returns>
		public sealed override int GetHashCode() {
			return this.GetHashCode((IEqualityComparer)LanguagePrimitives.GenericEqualityComparer);
		}

		/// <summary>
		/// Compares current value with other object.
		/// </summary>
		/// <param name="obj">Object to compare.</param>
		/// <param name="comp">Equality comparer.</param>
		/// <returns>true if objects are equal, otherwise - false.</returns>
		public bool Equals(object obj, IEqualityComparer comp) {
			if (this == null)
				return obj == null;
			else {
				var objCast = obj as WithinTokensSpacesOption;
				if (objCast == null)
					return false;
				else {
					var me = this;
					var other = objCast;
					return comp.Equals(me.item, other.item);
				}			
			}
		}

		/// <summary>
		/// Compares current value with other value.
		/// </summary>
		/// <param name="obj">Value to compare.</param>
		/// <returns>true if values are equal, otherwise - false.</returns>
		public bool Equals(WithinTokensSpacesOption obj) {
			if (this == null)
				return obj == null;
			else {
				if (obj == null)
					return false;
				else {
					WithinTokensSpacesOption me = this;
					WithinTokensSpacesOption other = obj;
					return me.item.Equals(other.item);
				}
			}
		}

		/// <summary>
		/// Compares object with this.
		/// </summary>
		/// <param name="obj">Object to compare.</param>
		/// <returns>true if object is equal to this.</returns>
		public sealed override bool Equals(object obj) {
			var objCast = obj as WithinTokensSpacesOption;
			if (objCast == null)
				return false;
			else
				return this.Equals(objCast);
		}

		public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders {
			get {
				return item.GetTriviaProviders;
			}
		}
	}
}
