/*
 * Represents an assignment as a statement node that holds a target expression, an operator kind
 * and a value expression, and makes both expressions children of the statement. Every path that
 * stores a child goes through SetLeftSide or SetExpression, so each child's parent pointer always
 * points to this node: the constructor, ReplaceChild, cloning and ReadData. Visiting and child
 * enumeration both take the left side first and then the value, skipping nulls. WriteData and
 * ReadData use the same order and put the operator between them as one byte.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
   [Serializable]
   class LiteAssignmentStatement : LiteStatement, IAssignmentStatement {
      LiteExpression _LeftSide;
      AssignmentOperatorType _AssignmentOperator;
      LiteExpression _Expression;
      public LiteAssignmentStatement() {}
      
      /// <summary>
      /// Null expressions are accepted, and the setters simply skip parenting them.
      /// </summary>
      public LiteAssignmentStatement(LiteExpression leftSide, AssignmentOperatorType assignmentOperator, LiteExpression expression) {
         SetLeftSide(leftSide);
         _AssignmentOperator = assignmentOperator;
         SetExpression(expression);
      }

      /// <summary>
      /// Only the two expression children are matched, by reference, and an element that is neither
      /// is ignored. A replacement that is not a LiteExpression becomes null through the as cast.
      /// </summary>
      public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
         if (ReferenceEquals(_LeftSide, oldElement)) {
            SetLeftSide(newElement as LiteExpression);
            return;
         }
         if (ReferenceEquals(_Expression, oldElement)) {
            SetExpression(newElement as LiteExpression);
            return;
         }
      }
      protected override void Accept(IElementVisitor visitor) {
         if (_LeftSide != null)
            visitor.Visit(_LeftSide);
         if (_Expression != null)
            visitor.Visit(_Expression);
      }
      protected override IEnumerable<IElement> GetAllChildren() {
         if (_LeftSide != null)
            yield return _LeftSide;
         if (_Expression != null)
            yield return _Expression;
      }
      protected void SetLeftSide(LiteExpression expression) {
         _LeftSide = expression;
         if (_LeftSide != null)
            _LeftSide.SetParent(this);
      }
      protected void SetExpression(LiteExpression expression) {
         _Expression = expression;
         if (_Expression != null)
            _Expression.SetParent(this);
      }
      /// <summary>
      /// Base data is copied from any source, but the operator and the child expressions are copied
      /// only from another assignment statement. A null source child leaves this node's field
      /// untouched, so on the fresh instance from Clone it stays null.
      /// </summary>
      protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
         if (source == null)
            return;
         base.CloneDataFrom(source, options);
         if (!(source is LiteAssignmentStatement))
            return;
         LiteAssignmentStatement sourceElement = (LiteAssignmentStatement)source;
         if (sourceElement._LeftSide != null)
            SetLeftSide(sourceElement._LeftSide.Clone(options) as LiteExpression);
         _AssignmentOperator = sourceElement._AssignmentOperator;
         if (sourceElement._Expression != null)
            SetExpression(sourceElement._Expression.Clone(options) as LiteExpression);
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public override LiteElement Clone(ElementCloneOptions options) {
         LiteAssignmentStatement result = new LiteAssignmentStatement();
         result.CloneDataFrom(this, options);
         return result;
      }
      /// <summary>
      /// Must read in exactly the order WriteData writes: left side, operator byte, then value.
      /// Reading the operator out of place would misalign the value and every field after it.
      /// </summary>
      public override void ReadData(BinaryReader reader) {
         base.ReadData(reader);
         SetLeftSide((LiteExpression)Read(reader, FirstSourceFile));
         _AssignmentOperator = (AssignmentOperatorType)reader.ReadByte();
         SetExpression((LiteExpression)Read(reader, FirstSourceFile));
      }
      public override void WriteData(BinaryWriter writer) {
         base.WriteData(writer);
         Write(writer, _LeftSide);
         // The operator is narrowed to a byte, so only enum values from 0 to 255 survive the round
         // trip unchanged.
         writer.Write((byte)_AssignmentOperator);
         Write(writer, _Expression);
      }
      public override DevExpress.CodeRush.StructuralParser.LanguageElementType ElementType {
         get { return LanguageElementType.AssignmentStatement; }
      }
      public override int ImageIndex {
         get { return 1; }
      }
      public IExpression LeftSide {
         get { return _LeftSide; }
      }
      public virtual AssignmentOperatorType AssignmentOperator {
         get { return _AssignmentOperator; }
      }
      public IExpression Expression {
         get { return _Expression; }
      }
   }
}
