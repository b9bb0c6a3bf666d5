/*
 * Turns metadata constant values into expression syntax, with a language-specific subclass
 * supplying the abstract node tests and Simplify. Build writes primitive literals and array
 * creations, Build(IArgument) adds typeof and enum arguments, and TypeOfExpression parses a type
 * name. An enum value first goes to BuildEnumBitwiseOrExpression. It looks for a member with the
 * exact value, and for [Flags] enums also a ~Member form or an OR of members whose bits make up
 * the value. Only if none fits does EnumElementAccessInternal fall back to a cast literal or a
 * bare literal. Type names come from the SyntaxBuilder's TypeExpressionBuilder and nodes from its
 * CodeGenerator.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax {
    using DevExpress.CodeAnalysis.Editing;
    using DevExpress.CodeRush.Metadata;
    using DevExpress.CodeRush.Metadata.Signatures;
    using Microsoft.CodeAnalysis;
    using System;
    using System.Linq;
    using System.Reflection.Metadata;
    using System.Collections.Generic;

    public abstract class ExpressionSyntaxBuilder {
        /// <summary>
        /// Options for one enum conversion: ExcludedName is a member that must not be used,
        /// WithTypeQualifier prefixes member names with the enum type.
        /// </summary>
        protected struct EnumElementAccessArgs {
            public string ExcludedName;
            public bool WithTypeQualifier;
            public string CurrentNamespace;
            /// <summary>
            /// A cast fallback happens only when no member is excluded; writing a member's own
            /// value yields a bare literal such as 7, not (Color)7.
            /// </summary>
            public bool WithCasting { get { return ExcludedName == null; } }
            public static EnumElementAccessArgs Create(bool withTypeQualifier, string excludedName = null, string currentNamespace = null) {
                return new EnumElementAccessArgs() { WithTypeQualifier = withTypeQualifier, ExcludedName = excludedName, CurrentNamespace = currentNamespace };
            }
        };
        protected readonly SyntaxBuilder Builder;
        protected readonly CRSyntaxGenerator CodeGenerator;
        public abstract SyntaxNode Simplify(SyntaxNode expression);
        public abstract SyntaxNode GetBinaryExpressionLeft(SyntaxNode binaryExpression);
        public abstract SyntaxNode GetBinaryExpressionRight(SyntaxNode binaryExpression);
        public abstract object GetLiteralExpressionValue(SyntaxNode literaExpression);
        public abstract SyntaxNode RemoveParenthesizedExpressions(SyntaxNode node);
        public abstract bool IsThisExpression(SyntaxNode node);
        public abstract bool IsLiteralExpression(SyntaxNode node);
        public abstract bool IsBitwiseAndExpression(SyntaxNode node);
        public abstract bool IsNullLiteralExpression(SyntaxNode node);
        public abstract bool IsFalseLiteralExpression(SyntaxNode node);
        public abstract bool IsInvocationExpression(SyntaxNode node);
        public abstract bool IsObjectCreationExpression(SyntaxNode node);
        public abstract bool IsMemberAccessExpression(SyntaxNode node);
        public abstract bool IsTryCastExpression(SyntaxNode node, out SyntaxNode expression, out SyntaxNode type);
        public abstract bool IsConditionalExpression(SyntaxNode node, out SyntaxNode condition, out SyntaxNode whenTrue, out SyntaxNode whenFalse);
        public abstract bool IsAssignment(SyntaxNode node, out SyntaxNode left, out SyntaxNode right);
        public abstract bool IsParenthesizedExpression(SyntaxNode node, out SyntaxNode expression);
        public abstract bool IsIsExpression(SyntaxNode node, out SyntaxNode expression, out SyntaxNode type);
        public abstract bool IsArrayCreationExpression(SyntaxNode node);
        public abstract bool IsArrayCreationExpression(SyntaxNode node, out SyntaxNode type, out SyntaxNode rank);
        public abstract bool IsIdentifierName(SyntaxNode node, string name);
        public abstract bool IsAddressOfExpression(SyntaxNode node);
        public abstract bool IsAddressOfExpression(SyntaxNode node, out SyntaxNode operand);
        public abstract string GetIdentifierName(SyntaxNode node);
        public abstract SyntaxNode MethodReferenceExpression(SyntaxNode node);
        /// <summary>
        /// Returns the first field in metadata order, other than ExcludedName, whose default value
        /// reads as T and Equals value; null when no field does.
        /// </summary>
        private FieldDefinition? FindAppropriateEnumField<T>(EnumResolvingResult resolvingResult, T value, EnumElementAccessArgs args) {
            var reader = resolvingResult.Assembly.Reader;
            foreach(var fieldHandle in resolvingResult.Definition.GetFields()) {
                var field = reader.GetFieldDefinition(fieldHandle);
                if(args.ExcludedName != null && args.ExcludedName == reader.GetString(field.Name))
                    continue;
                T fieldValue;
                if(MetadataExt.TryReadDefaultValue(resolvingResult.Assembly, field, out fieldValue) && fieldValue.Equals(value))
                    return field;
            }
            return null;
        }
        /// <summary>
        /// The identifier carries a navigation annotation for the field; with the qualifier it
        /// becomes Type.Member, otherwise just Member.
        /// </summary>
        private SyntaxNode BuildEnumFieldReference(FieldDefinitionInfo fieldInfo, EnumElementAccessArgs args) {
            var identifier = CodeGenerator.IdentifierName(fieldInfo.Name).WithNavAnnotation(fieldInfo);
            if(!args.WithTypeQualifier)
                return identifier;
            var type = Builder.TypeExpressionBuilder.Build(fieldInfo.DeclaringType);
            return CodeGenerator.QualifiedName(type, identifier);
        }
        /// <summary>
        /// Fewer than two members give null; otherwise members are folded from the left, so [A, B,
        /// C] yields (A | B) | C, printed as A | B | C.
        /// </summary>
        private SyntaxNode BuildEnumBitwiseOrExpression(List<FieldDefinitionInfo> matches, EnumElementAccessArgs args) {
            if(matches.Count < 2)
                return null;
            SyntaxNode result = BuildEnumFieldReference(matches[0], args);
            for(int i = 1; i < matches.Count; i++) {
                result = CodeGenerator.BitwiseOrExpression(result, BuildEnumFieldReference(matches[i], args));
            }
            return result;
        }
        /// <summary>
        /// Both values are converted to int; one that does not fit, such as a uint above
        /// int.MaxValue, or cannot be converted makes Convert throw and the answer false. Example:
        /// value -2 and member 1 match, since ~1 is -2.
        /// </summary>
        private bool IsBitwiseNot(object value, object notValue) {
            int valueNumber;
            int notValueNumber;
            try {
                valueNumber = Convert.ToInt32(value);
                notValueNumber = Convert.ToInt32(notValue);
            } catch {
                return false;
            }
            return valueNumber == ~notValueNumber;
        }
        /// <summary>
        /// Tries members from the largest value to the smallest. For [Flags] enums a member whose
        /// complement equals the value gives ~Member, and any member whose bits are all still set
        /// in the remainder is taken and its bits cleared. Example with A=1, B=2, C=4 and value 5:
        /// C leaves 1, B does not fit, A leaves 0, so the list [C, A] is reversed and built as A |
        /// C.
        /// </summary>
        private SyntaxNode BuildEnumBitwiseOrExpression(EnumResolvingResult resolvingResult, object value, EnumElementAccessArgs args) {
            var sorted = GetFieldsSortedByValue<object>(resolvingResult).Reverse();
            var list = new List<FieldDefinitionInfo>();
            bool hasFlags = resolvingResult.HasFlagsAttribute();
            object modified = value;
            foreach(var item in sorted) {
                if(item.Value.Name == args.ExcludedName)
                    continue;
                // Compared with the original value, not the remainder, so an exact member wins
                // even after others were taken; object Equals also requires the same boxed type,
                // not just the same number.
                if(value.Equals(item.Key))
                    return BuildEnumFieldReference(item.Value, args);
                if(hasFlags) {
                    if(IsBitwiseNot(value, item.Key))
                        return CodeGenerator.BitwiseNotExpression(BuildEnumFieldReference(item.Value, args));
                    // Going largest first lets a composite member win over its parts: with AB=3
                    // and C=4, value 7 is built as AB | C.
                    if(TryExcludeFieldValue(resolvingResult.UnderlyingType.TypeCode, ref modified, item.Key))
                        list.Add(item.Value);
                }
            }
            // Zero is made in the remainder's own type because a boxed int 0 does not equal a
            // boxed byte 0. A non-zero remainder means the members cannot spell the value and null
            // results; without [Flags] the remainder is the unchanged value, zero only when value
            // is zero.
            if(modified.Equals(Convert.ChangeType(0, modified.GetType()))) {
                // The list was filled from largest to smallest, so reversing it writes members in
                // ascending value order.
                list.Reverse();
                return Simplify(BuildEnumBitwiseOrExpression(list, args));
            }
            return null;
        }
        /// <summary>
        /// Unboxes the member value by the underlying type code; a boxed value of another type
        /// makes the cast throw, caught as false, and other type codes never decompose.
        /// </summary>
        private bool TryExcludeFieldValue(SignatureTypeCode typeCode, ref object value, object fieldValue) {
            try {
                switch(typeCode) {
                    case SignatureTypeCode.Byte:
                        return TryExcludeFieldValue(ref value, (byte)fieldValue);
                    case SignatureTypeCode.SByte:
                        return TryExcludeFieldValue(ref value, (sbyte)fieldValue);
                    case SignatureTypeCode.Int16:
                        return TryExcludeFieldValue(ref value, (short)fieldValue);
                    case SignatureTypeCode.UInt16:
                        return TryExcludeFieldValue(ref value, (ushort)fieldValue);
                    case SignatureTypeCode.Int32:
                        return TryExcludeFieldValue(ref value, (int)fieldValue);
                    case SignatureTypeCode.UInt32:
                        return TryExcludeFieldValue(ref value, (uint)fieldValue);
                    case SignatureTypeCode.Int64:
                        return TryExcludeFieldValue(ref value, (long)fieldValue);
                    case SignatureTypeCode.UInt64:
                        return TryExcludeFieldValue(ref value, (ulong)fieldValue);
                    default:
                        return false;
                }
            }
            catch {
                return false;
            }
        }
        /// <summary>
        /// Rule shared by all eight overloads: a zero member is never taken, since it would fit
        /// every remainder; otherwise a member is taken only when all its bits are set, and those
        /// bits are cleared. Example for byte: remainder 0x07 with member 0x05 gives true and
        /// leaves 0x02; member 0x09 gives false and no change.
        /// </summary>
        private bool TryExcludeFieldValue(ref object value, byte fieldValue) {
            if(fieldValue == 0)
                return false;
            byte modifed = (byte)value;
            var result = (modifed & fieldValue) == fieldValue;
            if(result)
                value = (byte)(modifed & ~fieldValue);
            return result;
        }
        private bool TryExcludeFieldValue(ref object value, sbyte fieldValue) {
            if(fieldValue == 0)
                return false;
            sbyte modifed = (sbyte)value;
            var result = (modifed & fieldValue) == fieldValue;
            if(result)
                value = (sbyte)(modifed & ~fieldValue);
            return result;
        }
        private bool TryExcludeFieldValue(ref object value, short fieldValue) {
            if(fieldValue == 0)
                return false;
            short modifed = (short)value;
            var result = (modifed & fieldValue) == fieldValue;
            if(result)
                value = (short)(modifed & ~fieldValue);
            return result;
        }
        private bool TryExcludeFieldValue(ref object value, ushort fieldValue) {
            if(fieldValue == 0)
                return false;
            ushort modifed = (ushort)value;
            var result = (modifed & fieldValue) == fieldValue;
            if(result)
                value = (ushort)(modifed & ~fieldValue);
            return result;
        }
        private bool TryExcludeFieldValue(ref object value, int fieldValue) {
            if(fieldValue == 0)
                return false;
            int modifed = (int)value;
            var result = (modifed & fieldValue) == fieldValue;
            if(result)
                value = (int)(modifed & ~fieldValue);
            return result;
        }
        private bool TryExcludeFieldValue(ref object value, uint fieldValue) {
            if(fieldValue == 0)
                return false;
            uint modifed = (uint)value;
            var result = (modifed & fieldValue) == fieldValue;
            if(result)
                value = (uint)(modifed & ~fieldValue);
            return result;
        }
        private bool TryExcludeFieldValue(ref object value, long fieldValue) {
            if(fieldValue == 0)
                return false;
            long modifed = (long)value;
            var result = (modifed & fieldValue) == fieldValue;
            if(result)
                value = (long)(modifed & ~fieldValue);
            return result;
        }
        private bool TryExcludeFieldValue(ref object value, ulong fieldValue) {
            if(fieldValue == 0)
                return false;
            ulong modifed = (ulong)value;
            var result = (modifed & fieldValue) == fieldValue;
            if(result)
                value = (ulong)(modifed & ~fieldValue);
            return result;
        }
        /// <summary>
        /// Keys each field by its default value read as T, so the list is ascending by the default
        /// comparer; fields whose value cannot be read are left out, and among aliases sharing a
        /// value only the first in metadata order is kept.
        /// </summary>
        private SortedList<T, FieldDefinitionInfo> GetFieldsSortedByValue<T>(EnumResolvingResult resolvingResult) {
            var sorted = new SortedList<T, FieldDefinitionInfo>();
            var assembly = resolvingResult.Assembly;
            var definition = new TypeDefinitionInfo(resolvingResult.Definition, assembly);
            foreach(var fieldHandle in resolvingResult.Definition.GetFields()) {
                var field = new FieldDefinitionInfo(assembly.Reader.GetFieldDefinition(fieldHandle), assembly, definition);
                T fieldValue;
                if(MetadataExt.TryReadValue(resolvingResult.Assembly, field.GetDefaultValue(), out fieldValue) && !sorted.ContainsKey(fieldValue))
                    sorted.Add(fieldValue, field);
            }
            return sorted;
        }
        protected SyntaxNode EnumElementAccessInternal(object value, EnumResolvingResult resolvingResult, EnumElementAccessArgs args) {
            var expression = BuildEnumBitwiseOrExpression(resolvingResult, value, args);
            if(expression != null)
                return expression;
            // No member expression fits: with casting the underlying literal is cast to the enum,
            // e.g. (Color)8; without it the bare literal is returned.
            if(args.WithCasting)
                return CodeGenerator.CastExpression(Builder.TypeExpressionBuilder.Build(resolvingResult.Definition, resolvingResult.Assembly), Build(resolvingResult.UnderlyingType, value));
            return Build(resolvingResult.UnderlyingType, value);
        }
        /// <summary>
        /// An enum type's value by its members; a type that is no enum gives the value's literal.
        /// </summary>
        protected SyntaxNode EnumElementAccessInternal(object value, ITypeSignature type, IAssemblyItem assembly, EnumElementAccessArgs args) {
            EnumResolvingResult resolvingResult;
            // IsEnum both tests the type and fills resolvingResult used below.
            if(!assembly.IsEnum(type, out resolvingResult))
                return CodeGenerator.LiteralExpression(value);
            return EnumElementAccessInternal(value, resolvingResult, args);
        }
        /// <summary>
        /// Only field-reference arguments are accepted and anything else throws; the result is
        /// type-qualified, and cast when no member fits.
        /// </summary>
        public SyntaxNode EnumElementAccess(IArgument argument, IAssemblyItem assembly) {
            if(argument.ArgumentType != ArgumentType.FieldReference)
                throw new Exception();
            return EnumElementAccessInternal(argument.Value, argument.Type, assembly, EnumElementAccessArgs.Create(true));
        }
        public SyntaxNode EnumElementAccess(object value, ITypeSignature type, IAssemblyItem assembly) {
            return EnumElementAccessInternal(value, type, assembly, EnumElementAccessArgs.Create(true));
        }
        /// <summary>
        /// Same as the overloads above for an enum already resolved; currentNamespace travels in
        /// the args.
        /// </summary>
        public SyntaxNode EnumElementAccess(object value, EnumResolvingResult resolvingResult, string currentNamespace) {
            return EnumElementAccessInternal(value, resolvingResult, EnumElementAccessArgs.Create(true, currentNamespace: currentNamespace));
        }
        /// <summary>
        /// Writes an enum member's value through the other members, unqualified and without a cast,
        /// by excluding its own name. Example: All = 7 in a [Flags] enum with A=1, B=2, C=4 becomes
        /// A | B | C; a value no other member can spell becomes a plain literal. A field without a
        /// default value throws, and an unreadable value gives null.
        /// </summary>
        public SyntaxNode EnumMemberExpression(FieldDefinitionInfo fieldInfo) {
            var valueHandle = fieldInfo.GetDefaultValue();
            if(valueHandle.IsNil)
                throw new Exception();
            object value;
            if(!MetadataExt.TryReadValue(fieldInfo.Assembly, valueHandle, out value))
                return null;
            var type = SignatureParser.GetTypeSigByHandle(fieldInfo.GetDeclaringTypeHandle(), fieldInfo.Assembly);
            var expression = EnumElementAccessInternal(value, type, fieldInfo.Assembly, EnumElementAccessArgs.Create(false, fieldInfo.Name));
            return expression ?? CodeGenerator.LiteralExpression(value);
        }
        /// <summary>
        /// CodeGenerator is copied once, so the builder must already hold its generator when this
        /// constructor runs.
        /// </summary>
        public ExpressionSyntaxBuilder(SyntaxBuilder builder) {
            Builder = builder;
            CodeGenerator = Builder.CodeGenerator;
        }
        /// <summary>
        /// Primitive types become literals; signatures that are neither primitive nor arrays throw.
        /// </summary>
        public SyntaxNode Build(ITypeSignature type, object value) {
            if(type is IPrimitiveTypeSignature)
                return CodeGenerator.LiteralExpression(value);
            var arraySignature = type as IArraySignature;
            if(arraySignature != null) {
                SyntaxNode typeName = Builder.TypeExpressionBuilder.Build(arraySignature.BaseType, Builder.Assembly, default(MethodDefinition), null);
                var values = new List<SyntaxNode>();
                var initArray = value as object[];
                if(initArray != null)
                    foreach(var element in initArray)
                        values.Add(Build(arraySignature.BaseType, element));
                // A non-empty array gets an initializer and no size; a null or empty one gets size
                // values.Count, which is 0 in both cases, so null also becomes an empty array
                // creation.
                SyntaxNode intializer = initArray != null && initArray.Length != 0 ? CodeGenerator.ArrayInitializerExpression(values) : null;
                SyntaxNode size = initArray == null || initArray.Length == 0 ? CodeGenerator.LiteralExpression(values.Count) : null;
                return CodeGenerator.ArrayCreation(typeName, size, intializer);
            }
            throw new Exception();
        }
        /// <summary>
        /// Dispatches on the argument kind: constant or array, type name held as a string, or enum
        /// field reference; any other kind throws.
        /// </summary>
        public SyntaxNode Build(IArgument argument, IAssemblyItem assembly) {
            switch(argument.ArgumentType) {
                case ArgumentType.PrimitiveOrArray:
                    return Build(argument.Type, argument.Value);
                case ArgumentType.Type:
                    return TypeOfExpression((string)argument.Value, assembly);
                case ArgumentType.FieldReference:
                    return EnumElementAccess(argument, assembly);
            }
            throw new Exception();
        }
        public SyntaxNode TypeOfExpression(string fullName, IAssemblyItem assembly) {
            // A null or empty name gives null instead of an expression.
            if(string.IsNullOrEmpty(fullName))
                return null;
            var type = SignatureParser.ParseTypeFullSignature(fullName);
            var expression = Builder.TypeExpressionBuilder.Build(type, assembly, new MethodDefinition(), null);
            return CodeGenerator.TypeOfExpression(expression);
        }
    }
}
