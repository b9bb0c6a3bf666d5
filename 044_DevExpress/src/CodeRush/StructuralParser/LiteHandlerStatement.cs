/*
 * Abstract statement with two child expressions: a target expression and an address expression.
 * Every assignment of either one goes through its setter, so a non-null child is always parented
 * to this statement. Visiting, enumeration and serialization all handle the target expression
 * first and the address expression second. ReadData depends on the stream matching what WriteData
 * produced in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
   [Serializable]
   abstract class LiteHandlerStatement : LiteStatement, IHandlerStatement {
      LiteExpression _Expression;
      LiteExpression _AddressOfExpression;
      protected LiteHandlerStatement() { }
      /// <summary>
      /// Either argument may be null; the setters store it without parenting.
      /// </summary>
      public LiteHandlerStatement(LiteExpression expression, LiteExpression addressOfExpression) {
         SetExpression(expression);
         SetAddressOfExpression(addressOfExpression);
      }
      /// <summary>
      /// Matching is by reference, and the target expression is checked before the address
      /// expression. Other elements are ignored, and a replacement that is not a LiteExpression
      /// becomes null.
      /// </summary>
      public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
         if (ReferenceEquals(_Expression, oldElement)) {
            SetExpression(newElement as LiteExpression);
            return;
         }
         if (ReferenceEquals(_AddressOfExpression, oldElement)) {
            SetAddressOfExpression(newElement as LiteExpression);
            return;
         }
      }
      protected override void Accept(IElementVisitor visitor) {
         if (_Expression != null)
            visitor.Visit(_Expression);
         if (_AddressOfExpression != null)
            visitor.Visit(_AddressOfExpression);
      }
      protected override IEnumerable<IElement> GetAllChildren() {
         if (_Expression != null)
            yield return _Expression;
         if (_AddressOfExpression != null)
            yield return _AddressOfExpression;
      }
      protected void SetExpression(LiteExpression expression) {
         _Expression = expression;
         if (_Expression != null)
            _Expression.SetParent(this);
      }
      protected void SetAddressOfExpression(LiteExpression expression) {
         _AddressOfExpression = expression;
         if (_AddressOfExpression != null)
            _AddressOfExpression.SetParent(this);
      }
      /// <summary>
      /// Base data is copied first, and each expression is cloned only when it is present.
      /// </summary>
      protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
         if (source == null)
            return;
         base.CloneDataFrom(source, options);
         if (!(source is LiteHandlerStatement))
            return;
         LiteHandlerStatement sourceElement = (LiteHandlerStatement)source;
         // Unlike a skip-if-null copy, this always calls the setter, so a null source child
         // explicitly sets this node's child to null.
         SetExpression(sourceElement._Expression == null ? null : sourceElement._Expression.Clone(options) as LiteExpression);
         SetAddressOfExpression(sourceElement._AddressOfExpression == null ? null : sourceElement._AddressOfExpression.Clone(options) as LiteExpression);
      }
      /// <summary>
      /// Both reads use FirstSourceFile as context and must follow WriteData's order, target
      /// expression then address expression.
      /// </summary>
      public override void ReadData(BinaryReader reader) {
         base.ReadData(reader);
         SetExpression((LiteExpression)Read(reader, FirstSourceFile));
         SetAddressOfExpression((LiteExpression)Read(reader, FirstSourceFile));
      }
      public override void WriteData(BinaryWriter writer) {
         base.WriteData(writer);
         Write(writer, _Expression);
         Write(writer, _AddressOfExpression);
      }
      public IExpression Expression {
         get { return _Expression; }
      }
      /// <summary>
      /// Returns the stored address expression, which is null when none was given or read.
      /// </summary>
      public virtual IExpression AddressExpression {
         get { return _AddressOfExpression; }
      }
   }
}
