using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core.ASP;

namespace Refactor_ExtractUserControl
{
	public partial class Refactor_ExtractUserControlPlugIn : StandardPlugIn
	{
		/// <summary>
		/// The Visual Basic methods of the page's class that handle an event of the tag's control
		/// (Handles ControlID.Event): they go with the control when it moves. Null when the tag has
		/// no id or the page's class is not found.
		/// </summary>
		private LanguageElementCollection GetVBHandleEvents(LanguageElement tag)
		{
			HtmlAttribute idAttribute = AspHelper.GetIDAttribute(tag as HtmlElement);
			if (idAttribute == null || string.IsNullOrEmpty(idAttribute.Value))
				return null;
			string id = idAttribute.Value;
			IElement control = CodeRush.Source.GetDeclaration(tag, id);
			LanguageElement controlElement = control == null ? null : control.ToLanguageElement();
			LanguageElement pageClass = controlElement == null ? null : controlElement.GetParentClassInterfaceStructOrModule();
			if (pageClass == null)
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			foreach (LanguageElement node in pageClass.Nodes)
			{
				Method method = node as Method;
				if (method == null)
					continue;
				foreach (Expression handled in method.HandlesExpressions)
				{
					ReferenceExpressionBase reference = handled as ReferenceExpressionBase;
					Expression qualifier = reference == null ? null : reference.Qualifier;
					if (qualifier != null && string.Equals(qualifier.Name, id, StringComparison.OrdinalIgnoreCase))
					{
						result.Add(method);
						break;
					}
				}
			}
			return result;
		}
	}
}
