/*
 * Defines lightweight element classes for modules, structs, ref classes and ref structs, each
 * extending a lite type or class element. Each class differs from its base only in the fixed
 * ElementType it reports and, for modules and structs, a fixed ImageIndex. Serialization adds
 * nothing, since WriteData and ReadData only call the base. Clone builds a new instance of the
 * exact runtime class before copying data into it.
 */
using System;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteModuleElement : LiteTypeElement, IModuleElement {
		public LiteModuleElement() { }
		public LiteModuleElement(string name) : base(name) { }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteModuleElement result = new LiteModuleElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Any field added here must also be read in ReadData, in the same order, or stored data
		/// will be misread.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.Module; }
		}
		public override int ImageIndex {
			get { return 145; }
		}
	}
	[Serializable]
	internal class LiteRefClassElement : LiteClassElement, IRefClassElement {
		public LiteRefClassElement() { }
		public LiteRefClassElement(string name) : base(name) { }
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteRefClassElement result = new LiteRefClassElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.RefClass; }
		}
	}
	[Serializable]
	internal class LiteRefStructElement : LiteStructElement, IRefStructElement {
		public LiteRefStructElement() { }
		public LiteRefStructElement(string name) : base(name) { }
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteRefStructElement result = new LiteRefStructElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.RefStruct; }
		}
	}
	[Serializable]
	internal class LiteStructElement : LiteTypeElement, IStructElement {
		public LiteStructElement() { }
		public LiteStructElement(string name) : base(name) { }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteStructElement result = new LiteStructElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.Struct; }
		}
		public override int ImageIndex {
			get { return 49; }
		}
	}
}
