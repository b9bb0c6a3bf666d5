
/*
 * Finds uses of a XAML resource, an object creation in a XAML file, through its x:Key value.
 */
namespace DevExpress.CodeRush.StructuralParser {
	public class XamlResourceReferencesSearcher : SearcherBase {
		SourceTreeResolver _Resolver;
		public XamlResourceReferencesSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
			_Resolver = resolver as SourceTreeResolver;
		}
		protected override bool CheckElement(IElement element, IElement declaration) {
			IReferenceExpression keyRef = element as IReferenceExpression;
			if (keyRef == null)
				return false;
			XamlEntityResolvigResult keyRefOwnerEntity = XamlResolvingHelper.ResolveParentXamlEntity(_Resolver, element);
			if (keyRefOwnerEntity == null)
				return false;
			// Inside the resource itself, a reference counts only if it is that resource's own
			// x:Key node. Elsewhere it must belong to a StaticResource or DynamicResource entity
			// and resolve, without restore, to the resource.
			if (keyRefOwnerEntity.Entity == declaration) {
				IElement x_Key = XamlResourceHelper.GetXKeyValue(declaration);
				if (x_Key == null)
					return false;
				return x_Key == element;
			}
			else {
				if (!keyRefOwnerEntity.IsStaticResource() && !keyRefOwnerEntity.IsDynamicResource())
					return false;
				IElement keyDeclaration = keyRef.GetDeclaration(false);
				return keyDeclaration == declaration;
			}
		}
		/// <summary>
		/// The key's name is the only searchable name; a resource without a key yields null.
		/// </summary>
		protected override string[] GetDeclarationName(IElement declaration) {
			IElement x_Key = XamlResourceHelper.GetXKeyValue(declaration);
			if (x_Key != null)
				return new string[] { x_Key.Name };
			return null;
		}
		public override bool Supports(IElement declaration) {
			IObjectCreationExpression objectCreation = declaration as IObjectCreationExpression;
			if (objectCreation == null)
				return false;
			return SourceModelUtils.IsXamlFile(declaration.FirstFile);
		}
	}
}
