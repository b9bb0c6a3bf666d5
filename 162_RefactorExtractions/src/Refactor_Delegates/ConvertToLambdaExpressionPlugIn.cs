/*
 * Offers a C# refactoring that turns an anonymous method into a lambda expression. A refactoring
 * provider built in InitializeComponent routes host events to the handlers at the end. The
 * language and IDE-version checks gate the refactoring, and CheckAvailability asks whether the
 * caret sits on the delegate header. PreparePreview shows the generated lambda over a
 * struck-through original, and Apply rewrites the source: it converts the method through
 * DelegatesHelper, clones the method's parent, swaps the method for the lambda text inside the
 * clone, and replaces the parent's range in the document with the regenerated code.
 * LoadUserInterfaceText must run after InitializeComponent because it writes into the provider
 * that call creates.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using CR = DevExpress.CodeRush.Core.CodeRush;
using DevExpress.Refactor.Diagnostics;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_Delegates
{
	/// <summary>
	/// Summary description for ConvertToLambdaExpressionPlugIn.
	/// </summary>
	public class ConvertToLambdaExpressionPlugIn : StandardPlugIn
	{
		/// <summary>
		/// The single refactoring provider, created in InitializeComponent and owned by the
		/// components container; every event handled by this class comes from it.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpConvertToLambda;
		private System.ComponentModel.IContainer components;

		#region Constructors and destructors

		/// <summary>
		/// Required for Windows.Forms Class Composition Designer support
		/// </summary>
		public ConvertToLambdaExpressionPlugIn() : base()
		{
			// This call is required for Windows.Forms Designer support.
			InitializeComponent();
			// Overwrites the designer's placeholder texts with the localized strings, so
			// rpConvertToLambda must already exist.
			LoadUserInterfaceText();
		}

		#endregion
		#region LoadUserInterfaceText
		/// <summary>
		/// Loads the PlugIn's user-visible text. Suitable for localization.
		/// </summary>
		public void LoadUserInterfaceText()
		{
			rpConvertToLambda.DisplayName = DevExpress.Refactor.Core.UI.ConvertToLambdaExpression.Name;
			rpConvertToLambda.Description = DevExpress.Refactor.Core.UI.ConvertToLambdaExpression.Description;
			rpConvertToLambda.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToLambdaExpression.ActionHintText;
			// Set here in code, replacing the null assigned in InitializeComponent.
			rpConvertToLambda.CodeIssueMessage = "Delegate can be replaced with lambda expression";
		}
		#endregion
		#region InitializePlugIn
		/// <summary>
		/// InitializePlugIn() is called when PlugIns are loaded.
		/// Additional initialization should happen here, rather than
		/// in the constructor.
		/// </summary>
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		#endregion
		#region FinalizePlugIn
		/// <summary>
		/// FinalizePlugIn() is called before PlugIns are unloaded.
		/// Deallocate any resources and perform other cleanup here.
		/// </summary>
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#endregion

		/// <summary>
		/// Designer-generated setup; the BeginInit/EndInit pairs bracket the property assignments,
		/// and the five event subscriptions are the only link between the provider and this class's
		/// handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertToLambdaExpressionPlugIn));
			this.rpConvertToLambda = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpConvertToLambda)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpConvertToLambda
			// 
			this.rpConvertToLambda.ActionHintText = "$Convert to Lambda";
			this.rpConvertToLambda.AutoActivate = true;
			this.rpConvertToLambda.AutoUndo = true;
			this.rpConvertToLambda.CodeIssueMessage = null;
			this.rpConvertToLambda.Description = "$Converts an anonymous method to an equivalent lambda expression.";
			this.rpConvertToLambda.NeedsSelection = false;
			this.rpConvertToLambda.ProviderName = "Compress to Lambda Expression";
			this.rpConvertToLambda.Register = true;
			this.rpConvertToLambda.SupportsAsyncMode = false;
			this.rpConvertToLambda.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpConvertToLambda_LanguageSupported);
			this.rpConvertToLambda.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToLambda_Apply);
			this.rpConvertToLambda.VisualStudioSupported += new DevExpress.CodeRush.Core.VisualStudioSupportedEventHandler(this.rpConvertToLambda_VisualStudioSupported);
			this.rpConvertToLambda.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToLambda_CheckAvailability);
			this.rpConvertToLambda.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToLambda_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpConvertToLambda)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		/// <summary>
		/// True only with no selection and the caret inside the method's name range or between the
		/// start of that range and the end of the closing parenthesis of the parameters, so it
		/// accepts the header but not the body. For example, a caret inside the body braces fails
		/// both range tests and yields false.
		/// </summary>
		private bool IsValidSelection(AnonymousMethodExpression method, SourcePoint caret, bool selectionExists)
		{
			if (method == null)
			{
				return false;
			}

			if (selectionExists)
			{
				return false;
			}

			SourceRange methodNameRange = method.NameRange;
			if (methodNameRange.Contains(caret))
			{
				return true;
			}

			SourcePoint end = method.ParamCloseRange.End;
			SourceRange invalidRange = new SourceRange(methodNameRange.Start, end);
			return invalidRange.Contains(caret);
		}

		/// <summary>
		/// Available only for an enclosing anonymous method that is not already a lambda and a
		/// caret position accepted by IsValidSelection.
		/// </summary>
		private bool GetAvailability(CheckAvailabilityEventArgs ea)
		{
			AnonymousMethodExpression activeMethod = GetActiveAnonymousMethod(ea.Element);
			if (activeMethod == null)
			{
				return false;
			}

			if (activeMethod is ILambdaExpression)
			{
				return false;
			}

			if (!IsValidSelection(activeMethod, ea.Caret, ea.SelectionExists))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Depth-first search over one node list. A node whose range equals methodRange is returned
		/// through a cast, so a match that is not an anonymous method yields null and ends the
		/// search. Otherwise each node's own subtree is searched through FindMethodInParent.
		/// </summary>
		private AnonymousMethodExpression FindMethodInParentInNodes(NodeList nodes, SourceRange methodRange)
		{
			if (nodes == null)
			{
				return null;
			}

			for (int i = 0; i < nodes.Count; i++)
			{
				LanguageElement node = (LanguageElement)nodes[i];
				if (node == null)
				{
					continue;
				}
				if (node.Range == methodRange)
				{
					return node as AnonymousMethodExpression;
				}

				AnonymousMethodExpression method = FindMethodInParent(node, methodRange);
				if (method != null)
				{
					return method;
				}
			}
			return null;
		}

		/// <summary>
		/// Searches the regular nodes first and falls back to the detail nodes; used to locate the
		/// cloned copy of the method by its original range.
		/// </summary>
		private AnonymousMethodExpression FindMethodInParent(LanguageElement parent, SourceRange methodRange)
		{
			AnonymousMethodExpression foundMethod = null;
			if (parent == null)
			{
				return foundMethod;
			}

			foundMethod = FindMethodInParentInNodes(parent.Nodes, methodRange);
			if (foundMethod == null)
			{
				return FindMethodInParentInNodes(parent.DetailNodes, methodRange);
			}
			return foundMethod;
		}

		/// <summary>
		/// Generates source text and drops one trailing CRLF so the result can be spliced inline.
		/// </summary>
		private string GenerateElementCode(LanguageElement element)
		{
			string code = CR.Language.GenerateElement(element);
			if (code.EndsWith("\r\n"))
			{
				return CR.StrUtil.RemoveLastLineTerminator(code);
			}

			return code;
		}

		/// <summary>
		/// Returns the element itself or its nearest anonymous-method ancestor, but null when that
		/// is already a lambda, so both availability and apply ignore existing lambdas.
		/// </summary>
		private AnonymousMethodExpression GetActiveAnonymousMethod(LanguageElement element)
		{
			if (element == null)
			{
				return null;
			}

			AnonymousMethodExpression activeMethod = element as AnonymousMethodExpression;
			if (activeMethod == null)
			{
				activeMethod = element.GetParent(LanguageElementType.AnonymousMethod) as AnonymousMethodExpression;
			}

			if (activeMethod is LambdaExpression)
			{
				return null;
			}
			return activeMethod;
		}

		/// <summary>
		/// Works on a clone of the method's parent so the live syntax tree is not edited. The
		/// clone's copy of the method is found by range and replaced with the lambda snippet, and
		/// the whole clone is regenerated. parentRange receives the range of the edited parent,
		/// which is the span the caller deletes; it stays empty if any input is null.
		/// </summary>
		private string GetLambdaExpressionCode(AnonymousMethodExpression method, string lambdaExpr, out SourceRange parentRange)
		{
			parentRange = SourceRange.Empty;
			if (method == null || method.Parent == null || lambdaExpr == null)
			{
				return string.Empty;
			}
			// Decided on the original parent before cloning, because resolving the cast type goes
			// through the parsed source tree.
			bool shouldLeaveTypeCast = ShouldLeaveTypeCast(method.Parent);
			LanguageElement clonedParent = (method.Parent.Clone()) as LanguageElement;
			method = FindMethodInParent(clonedParent, method.Range);
			clonedParent = ReplaceDelegateNode(method, lambdaExpr);
			if (clonedParent != null)
			{
				parentRange = clonedParent.Range;
			}
			// A cast around the delegate is dropped, leaving just the lambda. For an Action or
			// Action`1 cast it is kept, with the lambda wrapped in parentheses.
			TypeCastExpression tce = clonedParent as TypeCastExpression;
			if (tce != null)
			{
				if (shouldLeaveTypeCast)
				{
					clonedParent = new TypeCastExpression(tce.TypeReference, new ParenthesizedExpression(tce.Target));
				}
				else
				{
					clonedParent = tce.Target;
				}
			}
			return GenerateElementCode(clonedParent);
		}

		/// <summary>
		/// Returns the modified parent, or null when the method, the lambda text or the parent is
		/// missing.
		/// </summary>
		private LanguageElement ReplaceDelegateNode(AnonymousMethodExpression method, string lambdaExpr)
		{
			if (method == null || string.IsNullOrEmpty(lambdaExpr))
			{
				return null;
			}

			LanguageElement parent = method.Parent;
			if (parent == null)
			{
				return null;
			}

			// The caret text command placed before the lambda text positions the caret there when
			// the code is later inserted as an expansion.
			SnippetExpression replacement = new SnippetExpression(TextCommands.Caret + lambdaExpr);
			// Detail nodes need ReplaceDetailNode instead of ReplaceNode; for an event the
			// Initializer property is also pointed at the replacement.
			if (method.IsDetailNode)
			{
				parent.ReplaceDetailNode(method, replacement);
				Event ev = parent as Event;
				if (ev != null)
				{
					ev.Initializer = replacement;
				}
			}
			else
			{
				parent.ReplaceNode(method, replacement);
			}
			return parent;
		}

		/// <summary>
		/// True only when the parent is a cast whose type resolves to System.Action or
		/// System.Action`1.
		/// </summary>
		private bool ShouldLeaveTypeCast(LanguageElement parent)
		{
			TypeCastExpression typeCast = parent as TypeCastExpression;
			if (typeCast != null)
			{
				TypeReferenceExpression typeReference = typeCast.TypeReference;
				if (typeReference != null)
				{
					ITypeElement type = typeReference.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
					if (type != null && (type.FullName == "System.Action" || type.FullName == "System.Action`1"))
					{
						return true;
					}
				}
			}
			return false;
		}

		private string ConvertToLambdaExpression(AnonymousMethodExpression method)
		{
			if (method == null)
			{
				return string.Empty;
			}

			LambdaExpression lambdaExpr = DelegatesHelper.ConvertToLambdaExpression(method);
			return GenerateElementCode(lambdaExpr);
		}

		/// <summary>
		/// Deletes the parent's range and inserts the regenerated parent text at its start as a
		/// text expansion, leaving code outside that range as it was.
		/// </summary>
		private void ReplaceMethodWithLambdaExpr(TextDocument document, AnonymousMethodExpression method, string lambdaExpr)
		{
			if (document == null || method == null || CR.StrUtil.IsNullOrEmpty(lambdaExpr))
			{
				return;
			}

			SourceRange parentRange;
			string code = GetLambdaExpressionCode(method, lambdaExpr, out parentRange);
			document.DeleteText(parentRange);
			CR.TextExpansions.Insert(document, parentRange.Start, code, false, true);
		}

		/// <summary>
		/// Logs with a stack trace and does nothing if either the document or the method is
		/// missing.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, AnonymousMethodExpression method)
		{
			if (document == null)
			{
				Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}
			if (method == null)
			{
				Log.SendErrorWithStackTrace("Active AnonymousMethodExpression is null.");
				return;
			}

			string lambdaExpr = ConvertToLambdaExpression(method);
			ReplaceMethodWithLambdaExpr(document, method, lambdaExpr);
		}

		private void rpConvertToLambda_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// Only C# is supported.
			ea.Handled = (ea.LanguageID == "CSharp");
		}

		private void rpConvertToLambda_VisualStudioSupported(VisualStudioSupportedEventArgs ea)
		{
			// The host IDE version must be at least the VS2010 value.
			ea.Handled = CR.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010);
		}

		private void rpConvertToLambda_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Available = GetAvailability(ea);
		}

		private void rpConvertToLambda_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			AnonymousMethodExpression activeMethod = GetActiveAnonymousMethod(ea.Element);
			ApplyRefactoring(ea.TextDocument, activeMethod);
		}

		/// <summary>
		/// The preview places the lambda text at the top of the method's range and strikes through
		/// the whole method; unlike Apply, it does no cast handling.
		/// </summary>
		private void rpConvertToLambda_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			AnonymousMethodExpression activeMethod = GetActiveAnonymousMethod(ea.Element);
			if (activeMethod == null)
			{
				return;
			}
			string lambdaExpr = ConvertToLambdaExpression(activeMethod);
			SourceRange methodRange = activeMethod.Range;
			ea.AddCodePreview(methodRange.Top, lambdaExpr);
			ea.AddStrikethrough(methodRange);
		}
	}
}
