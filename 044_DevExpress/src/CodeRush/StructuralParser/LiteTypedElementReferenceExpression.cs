/*
 * Extends an element reference with a single character, stored beside the name and modified flag
 * that the constructors pass to the base class. The character is set by the constructors,
 * SetTypeChar or the TypeCharacter setter, copied when cloning, and written after the base data
 * when serializing.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteTypedElementReferenceExpression : LiteElementReferenceExpression, ITypedElementReferenceExpression {
		char _TypeCharacter;
		#region Constructors
		public LiteTypedElementReferenceExpression() : base() { }
		public LiteTypedElementReferenceExpression(string name, bool isModified, char typeCharacter) : base(name, isModified) {
			_TypeCharacter = typeCharacter;
		}
		/// <summary>
		/// Shorthand for the full constructor that passes false for isModified.
		/// </summary>
		public LiteTypedElementReferenceExpression(string name, char typeCharacter)
			: this(name, false, typeCharacter) {
		}
		#endregion
		#region Methods
		/// <summary>
		/// ICloneable overload of the 'Clone(ElementCloneOptions options)' method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) { LiteTypedElementReferenceExpression result = new LiteTypedElementReferenceExpression(); result.CloneDataFrom(this, options); return result; }
		#endregion
		#region Properties
		public char TypeCharacter {
			get { return _TypeCharacter; }
			// The setter routes through SetTypeChar, so both ways of changing the character behave
			// the same.
			set { SetTypeChar(value); }
		}
		#endregion
		public void SetTypeChar(char ch) {
			_TypeCharacter = ch;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteTypedElementReferenceExpression))
				return;
			LiteTypedElementReferenceExpression sourceElement = (LiteTypedElementReferenceExpression)source;
			_TypeCharacter = sourceElement._TypeCharacter;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			// BinaryWriter encodes the char with the writer's encoding, so the reader must use a
			// matching encoding for ReadChar to get the same character back.
			writer.Write(_TypeCharacter);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			// Read after the base data, in the same order that WriteData writes it.
			_TypeCharacter = reader.ReadChar();
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TypedElementReferenceExpression; } }
	}
} // namespace DevExpress.CodeRush.StructuralParser
