/*
 * Declares enums for declaration kinds, for where a new field or member goes, and for whether a
 * new type goes in its own file or above or below in the current one.
 */
using System;

namespace Code_Declare
{
    [Flags]
    public enum CheckItems
    {
        /// <summary>
        /// Each value is a distinct power of two, so checks combine with | and are tested with
        /// &amp;, and 0 sets none.
        /// </summary>
        CheckIfInterface = 1, CheckIfSingleLevel = 2, IsTypeDeclared = 4, AllowAttribute = 8, EventArgsDescendant = 16, DeclaringEnum = 32
    }

    public enum DeclareFieldPosition
    {
        Alphabetically, AtTop, AtBottom
    }

    public enum DeclareObject
    {
        Any, Local, LocalImplicit, Field, FieldReadOnly, Method, MethodConstructor, MethodDelegate, Delegate,
        Properties, Property, PropertyAutoImplemented, PropertyWithBackingStore, Setter, Getter, Class, ClassWithProperties, Struct, StructWithProperties, Interface, Enum, EnumElement,
        Descendant, DescendantVirtual, Implementor, ImplementorExplicit, BaseClass, Attribute, EventArgsDescendant, Event, Type
    }

    public enum MemberPosition
    {
        TopOfType, BelowSource, UsePicker
    }

    public enum NewTypePosition
    {
        SeparateFile, CurrentFileAbove, CurrentFileBelow
    }
}
