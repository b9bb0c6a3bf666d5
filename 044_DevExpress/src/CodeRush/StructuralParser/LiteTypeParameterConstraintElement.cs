/*
 * Shared abstract base for the constraint elements that adds nothing to the solid element.
 * WriteData and ReadData only delegate, so subclasses append their own data after the base data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal abstract class LiteTypeParameterConstraintElement : LiteSolidElement, ITypeParameterConstraint
    {
        public LiteTypeParameterConstraintElement()
        {
        }

        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);

        }

        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
        }
    }
}
