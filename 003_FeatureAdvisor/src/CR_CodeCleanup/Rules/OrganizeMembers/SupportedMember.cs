/*
 * Declares enums for classifying code elements by member kind, visibility and modifier, and for
 * placing something before an element's start, before its first code child, after its last code
 * child or after its end.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup.Rules.OrganizeMembers
{
    /// <summary>
    /// Types of precached CodeElements
    /// </summary>
    internal enum SupportedMemberTypes
    {
        ExternAlias,
        Using,
        Alias,
        Namespace,
        Field,
        Constructor,
        Destructor,
        Delegate,
        Event,
        Enum,
        Interface,
        Property,
        Indexer,
        Method,
        Operator,
        Struct,
        Class,
        EnumElement
    }

    /// <summary>
    /// Allowed visibilities
    /// </summary>
    internal enum VisibilityTypes : byte
    {
        Private,
        Protected,
        Internal,
        ProtectedInternal,
        Public,
        None
    }

    /// <summary>
    /// Values run from 0 to 14 with no flag bits, so one value holds one modifier and a set of
    /// modifiers needs a collection.
    /// </summary>
    internal enum Specifiers : byte
    {
        Static,
        Readonly,
        Const,
        Volatile,
        Abstract,
        Virtual,
        Override,
        Sealed,
        Extern,
        Unsafe,
        New,
        Explicit,
        Implicit,
        Partial,
        Async
    }

    internal enum PositionTo : byte
    {
        BeforeStart,
        BeforeFirstCodeChild,
        AfterLastCodeChild,
        AfterEnd,
        /// <summary>
        /// Before equals BeforeStart (0), so a switch cannot list both as separate cases.
        /// </summary>
        Before = BeforeStart
    }
}
