namespace CR_DecompilerUI {

	using System.Collections.Generic;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.ZenmeRix.Decompiler;
	using DevExpress.ZenmeRix.MetaData;


	internal class FieldTreeNode : MemberTreeNode {
		IFieldInfo _Field;

		public FieldTreeNode(MemberDescriptor descriptor, IFieldInfo field) : base(descriptor, field) {
			_Field = field;
		}

		/// <summary>
		/// Copies into the element cache only declarations that lie inside the new initializer and
		/// are not already mapped, so existing entries are kept.
		/// </summary>
		void MergeCaches(Expression expression, ElementsCache cache, DeclarationCache declarationCache) {
			foreach (LanguageElement decl in declarationCache.Keys) {
				if (cache.ContainsKey(decl)) {
					continue;
				}
				if (decl.IsParentedBy(expression)) {
					cache.Add(decl, declarationCache.GetDeclaration(decl) as IMetaDataInfo);
				}
			}
		}
		/// <summary>
		/// Example: a field typed System.Windows.DependencyProperty with a registration found
		/// becomes an initialized variable with the same name, type, access, visibility and
		/// attributes, plus that expression. Any other type, a non-Variable element, a missing
		/// field type or parent type, or missing dependency info or expression returns the element
		/// unchanged.
		/// </summary>
		LanguageElement ConvertToDependencyRegistrationIfNeed(LanguageElement result, ElementsCache cache) {
			if (_Field.Type == null || _Field.ParentType == null) {
				return result;
			}
			Variable variable = result as Variable;
			if (variable == null) {
				return result;
			}
			string typeName = _Field.Type.FullName;
			if (typeName != "System.Windows.DependencyProperty" && typeName != "System.Windows.DependencyPropertyKey" && typeName != "System.Windows.RoutedEvent") {
				return result;
			}
			DeclarationCache declarations;
			IDependencyInfo depInfo = DecompilerHelper.GetDependencyInfo(_Field.ParentType, _Field.Name, out declarations);
			if (depInfo == null || depInfo.Expression == null) {
				return result;
			}
			InitializedVariable newVar = new InitializedVariable(variable.Name);
			newVar.MemberTypeReference = variable.MemberTypeReference;
			newVar.SetAccessSpecifiers(variable.AccessSpecifiers);
			newVar.Visibility = variable.Visibility;
			if (variable.AttributeSections != null) {
				foreach (AttributeSection attributeSection in variable.AttributeSections) {
					newVar.AddAttributeSection(attributeSection);
				}
			}
			newVar.Expression = depInfo.Expression as Expression;
			MergeCaches(newVar.Expression, cache, declarations);
			return newVar;
		}

		protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache) {
			cache = new ElementsCache();
			LanguageElement result = MetaDataHelper.GetLanguageElement(_Field, languageID, cache);
			result = ConvertToDependencyRegistrationIfNeed(result, cache);
			return result;
		}

		public override int ImageIndex { get { return IconHelper.GetFieldIconIndex(_Field); } }
		public override IEnumerable<TreeNode> Children { get { return new List<TreeNode>(); } }
	}
}
