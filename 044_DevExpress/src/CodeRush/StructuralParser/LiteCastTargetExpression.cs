/*
 * Defines a cast-target expression node that reuses all the storage, cloning and serialization of
 * LiteTypeCastExpression and differs only in the element type it reports. Clone creates an
 * instance of this class, so the copy keeps that element type, and then copies the data through
 * the inherited CloneDataFrom.
 */
using System;
using System.IO;
using DevExpress.CodeRush.StructuralParser;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteCastTargetExpression : LiteTypeCastExpression, ICastTargetExpression
    {
        #region Constructors
        public LiteCastTargetExpression() : base()
        {
        }

        /// <summary>
        /// After the base constructor runs, the target and the type reference are assigned again
        /// through the setters.
        /// </summary>
        public LiteCastTargetExpression(LiteTypeReferenceExpression typeReference, LiteExpression target): base(typeReference, target)
        {
            SetTarget(target);
            SetTypeReference(typeReference);
        }
        #endregion
        #region Serialization
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is for serialization only"), EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteCastTargetExpression result = new LiteCastTargetExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Adds no fields, so the stream layout is the base type's.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        #endregion
        #region Public properties

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.CastTargetExpression;
            }
        }
        #endregion
    }
}
