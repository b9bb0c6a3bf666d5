/*
 * Declares an enum that tells a setter apart from a getter.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;

namespace Code_Creation
{
    internal enum Accessor { Setter, Getter }
}
