/*
 * Marks an initialized variable statement as a constant. It keeps the base handling of name, type
 * and initializer, and changes only IsConst and the reported ElementType. Clone builds an instance
 * of this class, so the constant kind survives copying.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
   [Serializable]
   class LiteConstDeclarationStatement : LiteInitializedVariableStatement {
      public LiteConstDeclarationStatement() { }
      public LiteConstDeclarationStatement(string name, LiteTypeReferenceExpression type, LiteExpression expression)
         : base(name, type, expression) {
      }
      [EditorBrowsable(EditorBrowsableState.Never)]
      public override LiteElement Clone(ElementCloneOptions options) {
         LiteConstDeclarationStatement result = new LiteConstDeclarationStatement();
         result.CloneDataFrom(this, options);
         return result;
      }
      /// <summary>
      /// Adds no fields, so a constant declaration serializes exactly like its base statement.
      /// </summary>
      public override void ReadData(BinaryReader reader) {
         base.ReadData(reader);
      }
      public override void WriteData(BinaryWriter writer) {
         base.WriteData(writer);
      }
      public override bool IsConst {
         get {
            return true;
         }
      }
      public override LanguageElementType ElementType {
         get {
            return LanguageElementType.ConstDeclarationStatement;
         }
      }
   }
}
