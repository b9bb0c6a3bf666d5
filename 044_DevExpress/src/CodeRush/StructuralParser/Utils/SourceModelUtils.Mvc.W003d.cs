using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The MVC helpers declare MVC action and controller (003) and the core's contexts (106) call.</summary>
	public static partial class SourceModelUtils
	{
		/// <summary>Whether the element is a string argument of an MVC call that names an action (see below).</summary>
		public static bool IsActionUsing(IElement element)
		{
			return IsActionUsing(element, true);
		}
		/// <summary>
		/// Whether the element is in an MVC call that names an action and controller by strings (ActionLink, Action,
		/// RenderAction, RedirectToAction, BeginForm, ...); with <paramref name="checkForCaret"/>, only where the element is
		/// one of those string arguments itself.
		/// </summary>
		public static bool IsActionUsing(IElement element, bool checkForCaret)
		{
			LanguageElement call = GetParentMethodCall(element as LanguageElement, SourcePoint.Empty);
			IHasArguments arguments = call as IHasArguments;
			if (arguments == null || !IsActionUsingName(call.Name))
				return false;
			if (!checkForCaret)
				return true;
			PrimitiveExpression primitive = element as PrimitiveExpression;
			return primitive != null && primitive.PrimitiveType == PrimitiveType.String && arguments.Arguments.Contains(primitive);
		}
		/// <summary>The action the element names, and the controllers of its project with the name it gives (none without a name).</summary>
		public static void GetMvcActionInfo(IElement element, out List<ITypeElement> controllers, out string actionName)
		{
			string controllerName;
			GetMvcControllerAndActionInfo(element, false, out controllers, out actionName, out controllerName);
		}
		/// <summary>As GetMvcActionInfo: declare controller asks whether a controller of that name exists.</summary>
		public static void GetMvcControllerInfo(IElement element, out List<ITypeElement> controllers, out string actionName)
		{
			GetMvcActionInfo(element, out controllers, out actionName);
		}
		/// <summary>The controller and action names the element gives (by its MVC call, or, when asked, by the view file it is in), and the controllers of that name.</summary>
		public static void GetMvcControllerAndActionInfo(IElement element, bool fromViewFile, out List<ITypeElement> controllers, out string actionName, out string controllerName)
		{
			GetControllerAndAction(element, fromViewFile, out controllerName, out actionName);
			controllers = FindControllers(element, controllerName);
		}
		/// <summary>The action an MVC call names (not a view file's): see GetMvcControllerAction(element, fromViewFile).</summary>
		public static IMethodElement GetMvcControllerAction(IElement element)
		{
			return GetMvcControllerAction(element, false);
		}
	}
}
