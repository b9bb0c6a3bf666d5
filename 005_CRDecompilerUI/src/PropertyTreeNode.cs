/*
 * Shows a property as a tree node whose children are its getter and setter method nodes, in that
 * order and only when they have been set. Setting an accessor also makes this node its parent.
 * When asked for code, it gets the property declaration from the instruction processor. Extern
 * accessors are rendered as bodiless ones ending in a semicolon, the indexed name loses its
 * implements qualifier, and the processor's cache is attached.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.Decompiler;

namespace CR_DecompilerUI {
	class PropertyTreeNode : MemberTreeNode {
		IPropertyInfo _Property;

		MethodTreeNode _Getter;
		MethodTreeNode _Setter;

		public PropertyTreeNode(MemberDescriptor descriptor, IPropertyInfo property)
			: base(descriptor, property) {
			this._Property = property;
		}
		public void SetGetter(MethodTreeNode getter) {
			_Getter = getter;
			_Getter.SetParent(this);
		}
		public void SetSetter(MethodTreeNode setter) {
			_Setter = setter;
			_Setter.SetParent(this);
		}
		protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache) {
			Property property = processor.GetProperty(_Property, languageID, AssemblyPath);
			// An extern accessor has no body, so it is emitted as "get;" rather than with an empty
			// block; the setter below is handled the same way.
			if(property.Getter != null && property.Getter.IsExtern) {
				property.Getter.GenerateCodeBlock = false;
				property.Getter.HasEndingSemicolon = true;
			}
			if(property.Setter != null && property.Setter.IsExtern) {
				property.Setter.GenerateCodeBlock = false;
				property.Setter.HasEndingSemicolon = true;
			}
			// Applied to every property before returning, after the accessor adjustments.
			property.SetIndexedPropertyNameWithoutImplementsQualifier();
			cache = GetCacheFromInstructionProcessor(processor);
			return property;
		}
		public override IEnumerable<TreeNode> Children {
			get {
				if(_Getter != null)
					yield return _Getter;
				if(_Setter != null)
					yield return _Setter;
			}
		}
		public override int ImageIndex {
			get { return IconHelper.GetPropertyIconIndex(_Property); }
		}
	}

}
