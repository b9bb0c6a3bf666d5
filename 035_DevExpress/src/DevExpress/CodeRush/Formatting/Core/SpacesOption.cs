/*
 * Models a spacing setting as a tagged union with four cases: spaces before a token, after a
 * token, around a token, or within tokens, each case wrapping its own option value. A factory
 * method per case builds the matching nested subclass, which stores the wrapped value and passes a
 * fixed integer tag to the base. The Is* properties and the equality, hashing, ordering and
 * dispatch methods switch on that tag and then cast to the subclass to reach the wrapped value.
 * Ordering goes by tag first and then by the wrapped values, and hashing mixes a per-case offset
 * into the wrapped value's hash. Debugger proxy classes and a printf-based ToString show the case
 * and its value for inspection.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Foundation;

namespace DevExpress.CodeRush.Formatting.Core {
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)1)]
    public abstract partial class SpacesOption : global::System.IEquatable<SpacesOption>, global::System.Collections.IStructuralEquatable, global::System.IComparable<SpacesOption>, global::System.IComparable, global::System.Collections.IStructuralComparable {
        /// <summary>
        /// Case discriminator. Tag 0 is BeforeTokenSpaces, 1 is AfterTokenSpaces, 2 is
        /// AroundTokenSpaces and 3 is WithinTokensSpaces, and each nested case class fixes its
        /// value in its constructor. Every switch in this type trusts the tag to match the runtime
        /// subclass, because it casts to the class chosen by the tag without a type test.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
        internal readonly int _tag;
        /// <summary>
        /// The constructor is internal, so code outside this assembly cannot create new cases and
        /// must go through the New* factories. The base stores whatever tag it is given without
        /// checking its range.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SpacesOption(int _tag) {
            this._tag = _tag;
        }
        /// <summary>
        /// Each New* factory returns the base type, so callers hold a SpacesOption and learn the
        /// case from Tag or the Is* properties, not from the static type.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)8, 0)]
        public static SpacesOption NewBeforeTokenSpaces(global::DevExpress.CodeRush.Formatting.Core.BeforeTokenSpaceOption item) {
            // No validation happens here; the argument goes straight into the readonly item field
            // of the new tag-0 object.
            return new global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces(item);
        }
        /// <summary>
        /// True only for tag 0, the same case that the default branch of every switch below
        /// handles.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
        public bool IsBeforeTokenSpaces {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get {
               return Tag == 0;
            }
        }
        /// <summary>
        /// Builds the tag-1 case around the given after-token option.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)8, 1)]
        public static SpacesOption NewAfterTokenSpaces(global::DevExpress.CodeRush.Formatting.Core.AfterTokenSpaceOption item) {
            return new global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces(item);
        }
        /// <summary>
        /// True only for tag 1.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
        public bool IsAfterTokenSpaces {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get {
               return Tag == 1;
            }
        }
        /// <summary>
        /// Builds the tag-2 case around the given around-token option.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)8, 2)]
        public static SpacesOption NewAroundTokenSpaces(global::DevExpress.CodeRush.Formatting.Core.AroundTokenSpacesOption item) {
            return new global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces(item);
        }
        /// <summary>
        /// True only for tag 2.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
        public bool IsAroundTokenSpaces {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get {
               return Tag == 2;
            }
        }
        /// <summary>
        /// Builds the tag-3 case around the given within-tokens option.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)8, 3)]
        public static SpacesOption NewWithinTokensSpaces(global::DevExpress.CodeRush.Formatting.Core.WithinTokensSpacesOption item) {
            return new global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces(item);
        }
        /// <summary>
        /// True only for tag 3.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
        public bool IsWithinTokensSpaces {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get {
               return Tag == 3;
            }
        }
        /// <summary>
        /// Public read of the discriminator. The switches read Tag, while the cross-case checks
        /// read _tag directly; both give the same value.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
        public int Tag {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get {
                return _tag;
            }
        }
        /// <summary>
        /// Backs the DebuggerDisplay attribute on this type and on its case classes. It formats the
        /// object with the FSharp.Core printf structured %A format, and the nq specifier in the
        /// attribute drops the surrounding quotes in the debugger.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay() {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::DevExpress.CodeRush.Formatting.Core.SpacesOption, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::DevExpress.CodeRush.Formatting.Core.SpacesOption, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Uses the FSharp.Core %+A structured printer, so the text shows the case name and the
        /// wrapped value as that printer renders them. It does not use the Item properties or any
        /// custom formatting.
        /// </summary>
        public override string ToString() {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::DevExpress.CodeRush.Formatting.Core.SpacesOption, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::DevExpress.CodeRush.Formatting.Core.SpacesOption, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::DevExpress.CodeRush.Formatting.Core.SpacesOption>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Typed ordering: first by case, then by wrapped value. A null argument sorts below any
        /// instance, and two nulls compare equal.
        /// </summary>
        public int CompareTo(global::DevExpress.CodeRush.Formatting.Core.SpacesOption obj) {
            if (this != null) {
                if (obj != null) {
                    // Tags are read from the field so that the cross-case test needs no casts.
                    int a = this._tag;
                    int b = obj._tag;
                    // Equal tags mean both objects are the same subclass, so the casts in the
                    // chosen branch succeed and the wrapped values decide the result.
                    if (a == b) {
                        switch (this.Tag) {
                            // The default branch stands for tag 0, BeforeTokenSpaces. Any tag not
                            // matched by the numbered cases is also handled here.
                            default: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces)((object)obj);
                                // Wrapped values are compared with the FSharp.Core
                                // GenericComparer, not a caller-supplied comparer; that is the
                                // only difference from the CompareTo(object, IComparer) overload.
                                global::System.Collections.IComparer _unique_comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                                global::DevExpress.CodeRush.Formatting.Core.BeforeTokenSpaceOption _unique_obj_item = _unique_obj.item;
                                global::DevExpress.CodeRush.Formatting.Core.BeforeTokenSpaceOption _unique_obj__item = _unique_obj_.item;
                                // The wrapped value's structural CompareTo decides the order, and
                                // its negative, zero or positive result is returned unchanged.
                                return _unique_obj_item.CompareTo((object)_unique_obj__item, _unique_comp);
                            }
                            // Tag 1: both objects are AfterTokenSpaces, so their after-token
                            // options are compared.
                            case 1: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces)((object)obj);
                                global::System.Collections.IComparer _unique_comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                                global::DevExpress.CodeRush.Formatting.Core.AfterTokenSpaceOption _unique_obj_item = _unique_obj.item;
                                global::DevExpress.CodeRush.Formatting.Core.AfterTokenSpaceOption _unique_obj__item = _unique_obj_.item;
                                return _unique_obj_item.CompareTo((object)_unique_obj__item, _unique_comp);
                            }
                            // Tag 2: both objects are AroundTokenSpaces.
                            case 2: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces)((object)obj);
                                global::System.Collections.IComparer _unique_comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                                global::DevExpress.CodeRush.Formatting.Core.AroundTokenSpacesOption _unique_obj_item = _unique_obj.item;
                                global::DevExpress.CodeRush.Formatting.Core.AroundTokenSpacesOption _unique_obj__item = _unique_obj_.item;
                                return _unique_obj_item.CompareTo((object)_unique_obj__item, _unique_comp);
                            }
                            // Tag 3: both objects are WithinTokensSpaces.
                            case 3: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces)((object)obj);
                                global::System.Collections.IComparer _unique_comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                                global::DevExpress.CodeRush.Formatting.Core.WithinTokensSpacesOption _unique_obj_item = _unique_obj.item;
                                global::DevExpress.CodeRush.Formatting.Core.WithinTokensSpacesOption _unique_obj__item = _unique_obj_.item;
                                return _unique_obj_item.CompareTo((object)_unique_obj__item, _unique_comp);
                            }
                        }
                    } else {
                        // Different cases are ordered by the difference of their tags. Tags lie in
                        // 0–3, so the result is between −3 and 3 and cannot overflow. Example:
                        // WithinTokensSpaces (3) against AfterTokenSpaces (1) gives 2, so Within
                        // sorts after After. BeforeTokenSpaces (0) against AroundTokenSpaces (2)
                        // gives −2.
                        return a - b;
                    }
                } else {
                    // A non-null value against a null argument sorts after it.
                    return 1;
                }
            } else {
                // A null value sorts before an instance and equal to another null.
                if (obj != null) {
                    return -1;
                } else {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Entry point for non-generic IComparable. The explicit cast throws InvalidCastException
        /// when obj is a non-null object of another type. A null obj casts to null and takes the
        /// "argument is null" path, which returns 1.
        /// </summary>
        public int CompareTo(object obj) {
            return this.CompareTo((global::DevExpress.CodeRush.Formatting.Core.SpacesOption)obj);
        }
        /// <summary>
        /// Structural ordering with the same rules as the typed CompareTo, except that the caller's
        /// comparer is passed down to the wrapped values, so nested parts can follow custom
        /// ordering rules. obj is cast once up front, so an argument of another type throws before
        /// anything is compared.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp) {
            global::DevExpress.CodeRush.Formatting.Core.SpacesOption _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption)obj;
            if (this != null) {
                if ((global::DevExpress.CodeRush.Formatting.Core.SpacesOption)obj != null) {
                    // Tags are compared first, as in the typed overload; only equal tags go on to
                    // the wrapped values.
                    int a = this._tag;
                    int b = _unique_obj._tag;
                    if (a == b) {
                        switch (this.Tag) {
                            // Tag 0 and any unmatched tag compare the two before-token options.
                            default: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces _unique_obj1 = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces)((object)_unique_obj);
                                global::DevExpress.CodeRush.Formatting.Core.BeforeTokenSpaceOption _unique_obj_item = _unique_obj1.item;
                                global::DevExpress.CodeRush.Formatting.Core.BeforeTokenSpaceOption _unique_obj__item = _unique_obj_.item;
                                // The caller's comparer goes to the wrapped value, not
                                // GenericComparer.
                                return _unique_obj_item.CompareTo((object)_unique_obj__item, comp);
                            }
                            // Tag 1: compare the after-token options with the caller's comparer.
                            case 1: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces _unique_obj1 = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces)((object)_unique_obj);
                                global::DevExpress.CodeRush.Formatting.Core.AfterTokenSpaceOption _unique_obj_item = _unique_obj1.item;
                                global::DevExpress.CodeRush.Formatting.Core.AfterTokenSpaceOption _unique_obj__item = _unique_obj_.item;
                                return _unique_obj_item.CompareTo((object)_unique_obj__item, comp);
                            }
                            // Tag 2: compare the around-token options.
                            case 2: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces _unique_obj1 = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces)((object)_unique_obj);
                                global::DevExpress.CodeRush.Formatting.Core.AroundTokenSpacesOption _unique_obj_item = _unique_obj1.item;
                                global::DevExpress.CodeRush.Formatting.Core.AroundTokenSpacesOption _unique_obj__item = _unique_obj_.item;
                                return _unique_obj_item.CompareTo((object)_unique_obj__item, comp);
                            }
                            // Tag 3: compare the within-tokens options.
                            case 3: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces _unique_obj1 = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces)((object)_unique_obj);
                                global::DevExpress.CodeRush.Formatting.Core.WithinTokensSpacesOption _unique_obj_item = _unique_obj1.item;
                                global::DevExpress.CodeRush.Formatting.Core.WithinTokensSpacesOption _unique_obj__item = _unique_obj_.item;
                                return _unique_obj_item.CompareTo((object)_unique_obj__item, comp);
                            }
                        }
                    } else {
                        // Cross-case order is the tag difference, as in the typed overload, so
                        // both overloads agree on how the cases are ordered.
                        return a - b;
                    }
                } else {
                    // A null argument sorts below this value.
                    return 1;
                }
            } else {
                if ((global::DevExpress.CodeRush.Formatting.Core.SpacesOption)obj != null) {
                    return -1;
                } else {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Structural hash: the wrapped value's hash under comp, plus a per-case offset (num
        /// &lt;&lt; 6) + (num &gt;&gt; 2), where num is the tag, plus the constant −1640531527. The
        /// offsets are 0, 64, 128 and 192 for tags 0 to 3, so equal wrapped hashes in different
        /// cases give different results. Example: an AfterTokenSpaces whose item hashes to 10 gives
        /// −1640531527 + (10 + 64) = −1640531453.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
            if (this != null) {
                int num = 0;
                switch (this.Tag) {
                    default: {
                        global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces)((object)this);
                        // With num = 0 both shift terms vanish, so the tag-0 hash is the constant
                        // plus the item hash.
                        num = 0;
                        return -1640531527 + (_unique_obj.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    }
                    case 1: {
                        global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces)((object)this);
                        // num = 1 adds 1 << 6 = 64, while 1 >> 2 is 0.
                        num = 1;
                        return -1640531527 + (_unique_obj.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    }
                    case 2: {
                        global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces)((object)this);
                        // num = 2 adds 2 << 6 = 128, while 2 >> 2 is 0.
                        num = 2;
                        return -1640531527 + (_unique_obj.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    }
                    case 3: {
                        global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces)((object)this);
                        // num = 3 adds 3 << 6 = 192, while 3 >> 2 is 0, so the four offsets are
                        // all distinct.
                        num = 3;
                        return -1640531527 + (_unique_obj.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    }
                }
            } else {
                // A null value hashes to 0.
                return 0;
            }
        }
        /// <summary>
        /// Sealed, so the nested case classes keep the base hashing. It uses the FSharp.Core
        /// GenericEqualityComparer to hash the wrapped value structurally.
        /// </summary>
        public sealed override int GetHashCode() {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Structural equality: an argument of another type or another case gives false, and for
        /// the same case the result comes from the wrapped value's Equals with the caller's
        /// comparer. obj is tested with is, so unlike CompareTo an argument of another type returns
        /// false and does not throw.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
            if (this != null) {
                if (obj is global::DevExpress.CodeRush.Formatting.Core.SpacesOption) {
                    int a = this._tag;
                    int b = ((global::DevExpress.CodeRush.Formatting.Core.SpacesOption)obj)._tag;
                    // Equal tags are needed before any cast, because only then is obj known to be
                    // the same subclass as this.
                    if (a == b) {
                        switch (this.Tag) {
                            default: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces)((object)this);
                                // Casting obj straight to the case class is valid here because
                                // equal tags imply the same subclass.
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces)obj;
                                global::DevExpress.CodeRush.Formatting.Core.BeforeTokenSpaceOption _unique_obj_item = _unique_obj.item;
                                global::DevExpress.CodeRush.Formatting.Core.BeforeTokenSpaceOption _unique_obj__item = _unique_obj_.item;
                                // The caller's comparer is passed to the wrapped value, so nested
                                // parts follow the same equality rules.
                                return _unique_obj_item.Equals((object)_unique_obj__item, comp);
                            }
                            // Tag 1: compare the after-token options under comp.
                            case 1: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces)obj;
                                global::DevExpress.CodeRush.Formatting.Core.AfterTokenSpaceOption _unique_obj_item = _unique_obj.item;
                                global::DevExpress.CodeRush.Formatting.Core.AfterTokenSpaceOption _unique_obj__item = _unique_obj_.item;
                                return _unique_obj_item.Equals((object)_unique_obj__item, comp);
                            }
                            // Tag 2: compare the around-token options under comp.
                            case 2: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces)obj;
                                global::DevExpress.CodeRush.Formatting.Core.AroundTokenSpacesOption _unique_obj_item = _unique_obj.item;
                                global::DevExpress.CodeRush.Formatting.Core.AroundTokenSpacesOption _unique_obj__item = _unique_obj_.item;
                                return _unique_obj_item.Equals((object)_unique_obj__item, comp);
                            }
                            // Tag 3: compare the within-tokens options under comp.
                            case 3: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces)obj;
                                global::DevExpress.CodeRush.Formatting.Core.WithinTokensSpacesOption _unique_obj_item = _unique_obj.item;
                                global::DevExpress.CodeRush.Formatting.Core.WithinTokensSpacesOption _unique_obj__item = _unique_obj_.item;
                                return _unique_obj_item.Equals((object)_unique_obj__item, comp);
                            }
                        }
                    } else {
                        // Different cases are never equal, whatever they wrap.
                        return false;
                    }
                } else {
                    // obj is null or not a SpacesOption.
                    return false;
                }
            } else {
                // A null value equals only null.
                return obj == null;
            }
        }
        /// <summary>
        /// IEquatable form, which Equals(object) also calls. It compares wrapped values with their
        /// own typed Equals, not through an IEqualityComparer, so its result comes from whatever
        /// equality those option types define.
        /// </summary>
        public bool Equals(global::DevExpress.CodeRush.Formatting.Core.SpacesOption obj) {
            if (this != null) {
                if (obj != null) {
                    int a = this._tag;
                    int b = obj._tag;
                    // Only matching tags reach the wrapped values. Mismatched cases drop to false
                    // with no cast.
                    if (a == b) {
                        switch (this.Tag) {
                            default: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces)((object)obj);
                                // The wrapped value's typed Equals decides whether two tag-0
                                // values are equal.
                                return _unique_obj.item.Equals(_unique_obj_.item);
                            }
                            // Tag 1: the after-token options decide.
                            case 1: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces)((object)obj);
                                return _unique_obj.item.Equals(_unique_obj_.item);
                            }
                            // Tag 2: the around-token options decide.
                            case 2: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces)((object)obj);
                                return _unique_obj.item.Equals(_unique_obj_.item);
                            }
                            // Tag 3: the within-tokens options decide.
                            case 3: {
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces)((object)this);
                                global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces _unique_obj_ = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces)((object)obj);
                                return _unique_obj.item.Equals(_unique_obj_.item);
                            }
                        }
                    } else {
                        // Same type, different case: not equal.
                        return false;
                    }
                } else {
                    // A null argument is not equal to an instance.
                    return false;
                }
            } else {
                // A null value equals only a null argument.
                return obj == null;
            }
        }
        /// <summary>
        /// Sealed override. A null argument or one of another type fails the is test and gives
        /// false; a SpacesOption goes on to the typed Equals.
        /// </summary>
        public sealed override bool Equals(object obj) {
            if (obj is global::DevExpress.CodeRush.Formatting.Core.SpacesOption) {
                return this.Equals((global::DevExpress.CodeRush.Formatting.Core.SpacesOption)obj);
            } else {
                return false;
            }
        }
        /// <summary>
        /// Returns the trivia-provider list for the held case. Each list entry pairs a TokenKind
        /// with a function from bool to a pair of UserTrivia lists, and carries a bool and an int.
        /// The value is read from the GetTriviaProviders member of the inner item of the wrapped
        /// option, so the answer is whatever that option holds, not something built here.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::DevExpress.CodeRush.Formatting.Core.TokenKind, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<global::DevExpress.CodeRush.Formatting.Core.UserTrivia>, global::Microsoft.FSharp.Collections.FSharpList<global::DevExpress.CodeRush.Formatting.Core.UserTrivia>>>, bool, int>> GetTriviaProviders(global::Microsoft.CodeAnalysis.SyntaxToken token) {
            // Dispatch mirrors the other switches: tag 0 and any unmatched tag take the
            // BeforeTokenSpaces branch.
            switch (this.Tag) {
                default: {
                    global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces)((object)this);
                    global::DevExpress.CodeRush.Formatting.Core.BeforeTokenSpaceOption _unique_obj_item = _unique_obj.item;
                    // Reads two levels down: the case's wrapped option, then that option's own
                    // item.
                    return _unique_obj_item.item.GetTriviaProviders;
                }
                case 1: {
                    global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces)((object)this);
                    global::DevExpress.CodeRush.Formatting.Core.AfterTokenSpaceOption _unique_obj_item = _unique_obj.item;
                    // Tag 1 reads the value from the wrapped after-token option.
                    return _unique_obj_item.item.GetTriviaProviders;
                }
                case 2: {
                    global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces)((object)this);
                    global::DevExpress.CodeRush.Formatting.Core.AroundTokenSpacesOption _unique_obj_item = _unique_obj.item;
                    // Tag 2 reads the value from the wrapped around-token option.
                    return _unique_obj_item.item.GetTriviaProviders;
                }
                case 3: {
                    global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces _unique_obj = (global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces)((object)this);
                    global::DevExpress.CodeRush.Formatting.Core.WithinTokensSpacesOption _unique_obj_item = _unique_obj.item;
                    // Tag 3 reads the value from the wrapped within-tokens option.
                    return _unique_obj_item.item.GetTriviaProviders;
                }
            }
        }
        /// <summary>
        /// Tag-0 case, holding a BeforeTokenSpaceOption. Its constructor is internal, so outside
        /// this assembly instances come only from NewBeforeTokenSpaces. The debugger shows it
        /// through BeforeTokenSpacesDebugView and its display text comes from the inherited
        /// __DebugDisplay.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpacesDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class BeforeTokenSpaces : global::DevExpress.CodeRush.Formatting.Core.SpacesOption {
            /// <summary>
            /// Readonly, so the wrapped value cannot be replaced after construction. The equality,
            /// hashing, comparison and dispatch code reads this field directly, not through Item.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
            internal readonly global::DevExpress.CodeRush.Formatting.Core.BeforeTokenSpaceOption item;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BeforeTokenSpaces(global::DevExpress.CodeRush.Formatting.Core.BeforeTokenSpaceOption item) : base(0) {
                this.item = item;
            }
            [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 0, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public global::DevExpress.CodeRush.Formatting.Core.BeforeTokenSpaceOption Item {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.item;
                }
            }
        }
        /// <summary>
        /// Tag-1 case, holding an AfterTokenSpaceOption. Outside this assembly it is built only
        /// through NewAfterTokenSpaces and shown in the debugger through AfterTokenSpacesDebugView.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpacesDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AfterTokenSpaces : global::DevExpress.CodeRush.Formatting.Core.SpacesOption {
            /// <summary>
            /// Readonly wrapped value, read directly by the base class's switch branches for tag 1.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
            internal readonly global::DevExpress.CodeRush.Formatting.Core.AfterTokenSpaceOption item;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal AfterTokenSpaces(global::DevExpress.CodeRush.Formatting.Core.AfterTokenSpaceOption item) : base(1) {
                this.item = item;
            }
            [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 1, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public global::DevExpress.CodeRush.Formatting.Core.AfterTokenSpaceOption Item {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.item;
                }
            }
        }
        /// <summary>
        /// Tag-2 case, holding an AroundTokenSpacesOption. It is built through NewAroundTokenSpaces
        /// and shown in the debugger through AroundTokenSpacesDebugView.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpacesDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AroundTokenSpaces : global::DevExpress.CodeRush.Formatting.Core.SpacesOption {
            /// <summary>
            /// Readonly wrapped value, read directly by the tag-2 branches.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
            internal readonly global::DevExpress.CodeRush.Formatting.Core.AroundTokenSpacesOption item;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal AroundTokenSpaces(global::DevExpress.CodeRush.Formatting.Core.AroundTokenSpacesOption item) : base(2) {
                this.item = item;
            }
            [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 2, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public global::DevExpress.CodeRush.Formatting.Core.AroundTokenSpacesOption Item {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.item;
                }
            }
        }
        /// <summary>
        /// Tag-3 case, holding a WithinTokensSpacesOption. It is built through
        /// NewWithinTokensSpaces and shown in the debugger through WithinTokensSpacesDebugView.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpacesDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class WithinTokensSpaces : global::DevExpress.CodeRush.Formatting.Core.SpacesOption {
            /// <summary>
            /// Readonly wrapped value, read directly by the tag-3 branches.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
            internal readonly global::DevExpress.CodeRush.Formatting.Core.WithinTokensSpacesOption item;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal WithinTokensSpaces(global::DevExpress.CodeRush.Formatting.Core.WithinTokensSpacesOption item) : base(3) {
                this.item = item;
            }
            [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 3, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public global::DevExpress.CodeRush.Formatting.Core.WithinTokensSpacesOption Item {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.item;
                }
            }
        }
        /// <summary>
        /// Debugger proxy named by the DebuggerTypeProxy attribute on BeforeTokenSpaces. The
        /// debugger creates it around the inspected object and lists its Item property in place of
        /// that object's raw fields.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal class BeforeTokenSpacesDebugView {
            /// <summary>
            /// The inspected case object. Hiding it from the debugger leaves Item as the only
            /// member shown.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
            internal readonly global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public BeforeTokenSpacesDebugView(global::DevExpress.CodeRush.Formatting.Core.SpacesOption.BeforeTokenSpaces obj) {
                this._obj = obj;
            }
            [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 0, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public global::DevExpress.CodeRush.Formatting.Core.BeforeTokenSpaceOption Item {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get {
                    // Reads the internal field directly, so the proxy shows the same value that
                    // equality and hashing use.
                    return this._obj.item;
                }
            }
        }
        /// <summary>
        /// Debugger proxy for AfterTokenSpaces; it shows only the wrapped after-token option.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal class AfterTokenSpacesDebugView {
            [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
            internal readonly global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public AfterTokenSpacesDebugView(global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AfterTokenSpaces obj) {
                this._obj = obj;
            }
            [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 1, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public global::DevExpress.CodeRush.Formatting.Core.AfterTokenSpaceOption Item {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get {
                    // Reads the case's internal item field.
                    return this._obj.item;
                }
            }
        }
        /// <summary>
        /// Debugger proxy for AroundTokenSpaces; it shows only the wrapped around-token option.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal class AroundTokenSpacesDebugView {
            [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
            internal readonly global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public AroundTokenSpacesDebugView(global::DevExpress.CodeRush.Formatting.Core.SpacesOption.AroundTokenSpaces obj) {
                this._obj = obj;
            }
            [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 2, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public global::DevExpress.CodeRush.Formatting.Core.AroundTokenSpacesOption Item {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get {
                    // Reads the case's internal item field.
                    return this._obj.item;
                }
            }
        }
        /// <summary>
        /// Debugger proxy for WithinTokensSpaces; it shows only the wrapped within-tokens option.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal class WithinTokensSpacesDebugView {
            [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
            internal readonly global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public WithinTokensSpacesDebugView(global::DevExpress.CodeRush.Formatting.Core.SpacesOption.WithinTokensSpaces obj) {
                this._obj = obj;
            }
            [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 3, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public global::DevExpress.CodeRush.Formatting.Core.WithinTokensSpacesOption Item {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get {
                    // Reads the case's internal item field, the same value the tag-3 branches use.
                    return this._obj.item;
                }
            }
        }
    }
}
