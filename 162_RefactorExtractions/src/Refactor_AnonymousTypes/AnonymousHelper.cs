/*
 * Builds a map from each member of an object initializer to the simple name of its value's type.
 * GetTypeArguments walks the initializer's detail nodes, and GetDetailExpression picks which
 * expression to ask the type of.
 */
using System.Collections.Specialized;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace Refactor_AnonymousTypes {
	public sealed class AnonymousHelper {
		AnonymousHelper() {
		}
		private static Expression GetDetailExpression(Expression detail) {
			Expression typeExpression = null;
			if (detail is ElementReferenceExpression)
				typeExpression = detail;
			else if (detail is MemberInitializerExpression)
				typeExpression = (detail as MemberInitializerExpression).Value;
			return typeExpression;
		}
		public static NameValueCollection GetTypeArguments(ObjectInitializerExpression exp) {
			NameValueCollection typeArguments = new NameValueCollection();
			// A null initializer gives null, not an empty collection.
			if (exp == null)
				return null;
			for (int i = 0; i < exp.DetailNodeCount; i++) {
				Expression detail = exp.DetailNodes[i] as Expression;
				if (detail != null) {
					Expression typeExpression = GetDetailExpression(detail);
					string name = CodeRush.Refactoring.GetExpressionTypeName(typeExpression);
					// NameValueCollection.Add appends under an existing key, so two details with
					// one name give a single entry holding both type names.
					typeArguments.Add(detail.Name, CodeRush.Language.GetSimpleTypeName(name));
				}
			}
			return typeArguments;
		}
	}
}
