/*
 * Design-time designer for a test provider component that offers an "Add Test" verb while CodeRush
 * is initialized. Initialize points the provider's Target at the designer host's root component.
 * When the verb is clicked, the designer switches to code view. It then finds the class named
 * after the target's site name in the active document's code model, searching into namespaces. It
 * moves the caret to the end of that class's last method, adds a line break and inserts a text
 * expansion there.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DevExpress.CodeRush.Core;
using EnvDTE;
using System.CodeDom;

namespace DevExpress.CodeRush.Extensions
{
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
	using Document = DevExpress.CodeRush.Core.Document;
	using TextDocument = DevExpress.CodeRush.Core.TextDocument;

	public class TestProviderDesigner : ComponentDesigner
	{
		/// <summary>
		/// Set in Initialize; its root component becomes the provider's Target.
		/// </summary>
		private IDesignerHost _DesignerHost;
		private DesignerVerbCollection _Verbs;

		public TestProviderDesigner()
		{
			_Verbs = new DesignerVerbCollection(new DesignerVerb[]
				{
					new DesignerVerb("Add Test", new EventHandler(OnAddTestClick))
				}
			);
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			// Needs a sited component, since the host comes from component.Site.
			_DesignerHost = ((IDesignerHost)(component.Site.GetService(typeof(IDesignerHost))));

			// Only TestProvider instances get their Target set automatically; other components
			// keep whatever Target they have.
			if (component is TestProvider)
				((TestProvider)component).Target = (Component)_DesignerHost.RootComponent;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		public override DesignerVerbCollection Verbs
		{
			// Returning null hides the "Add Test" verb until CodeRush is initialized.
			get
			{
				if (CodeRush.Initialized)
					return _Verbs;
				else
					return null;
			}
		}

		/// <summary>
		/// EnvDTE collections are 1-based, so the loop runs from Count down to 1. For members
		/// [field, MethodA, property, MethodB] it returns MethodB, and it returns null when there
		/// is no method.
		/// </summary>
		CodeFunction FindLastMethod(CodeElements elements)
		{
			for (int i = elements.Count; i >= 1; i--)
				if (elements.Item(i) is CodeFunction)
					return (CodeFunction)elements.Item(i);

			return null;
		}

		/// <summary>
		/// Depth-first and in document order: namespaces are searched recursively and the first
		/// class with a matching name wins. Classes nested inside classes are not searched.
		/// </summary>
		CodeClass FindClass(CodeElements elements, string name)
		{
			CodeClass result = null;
			for (int i = 1; i <= elements.Count; ++i)
				if (elements.Item(i) is EnvDTE.CodeNamespace)
				{
					EnvDTE.CodeNamespace codeNamespace = (EnvDTE.CodeNamespace)elements.Item(i);
					result = FindClass(codeNamespace.Members, name);
					if (result != null)
						break;
				}
				else if (elements.Item(i) is CodeClass && elements.Item(i).Name == name)
				{
					result = (CodeClass)elements.Item(i);
					break;
				}

			return result;
		}

		private string GenerateTestCode()
		{
			return "";
		}

		private CodeMemberMethod CreateTestMethod()
		{
			CodeAttributeDeclaration AttributeDeclaration = new CodeAttributeDeclaration();
			AttributeDeclaration.Name = "Test";
			string marker = CodeRush.TextCommands.Format("Marker");
			CodePrimitiveExpression Parameter1Expression = new CodePrimitiveExpression(marker + "Test name");
			CodeAttributeArgument Argument = new CodeAttributeArgument(Parameter1Expression);
			AttributeDeclaration.Arguments.Add(Argument);

			CodeMemberMethod TestClass = new CodeMemberMethod();
			TestClass.Name = CodeRush.TextCommands.Format("BlockAnchor")
				+ "Test"
				+ CodeRush.TextCommands.Format("Cursor");
			TestClass.ReturnType = new CodeTypeReference("System.Void");
			TestClass.Attributes = MemberAttributes.Public | MemberAttributes.Final;

			CodeParameterDeclarationExpression PSender = new CodeParameterDeclarationExpression();
			PSender.Name = "sender";
			PSender.Type = new CodeTypeReference("System.Object");
			TestClass.Parameters.Add(PSender);

			PSender = new CodeParameterDeclarationExpression();
			PSender.Name = "ea";
			PSender.Type = new CodeTypeReference("TestEventArgs");
			TestClass.Parameters.Add(PSender);

			TestClass.CustomAttributes.Add(AttributeDeclaration);
			return TestClass;
		}

		private void OnAddTestClick(object sender, EventArgs e)
		{
			if (!CodeRush.Initialized) return;
			TestProviderBase testProvider = (TestProviderBase)Component;
			Component testTarget = testProvider.Target;
			if (null == testTarget)
			{
				MessageBox.Show("TestTarget can't be null.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

			// Switches the designer to code view so that ActiveTextDocument refers to the code
			// file.
			CodeRush.Command.Execute("View.ViewCode");

			TextDocument TextDocument = CodeRush.Documents.ActiveTextDocument;
			if (TextDocument == null)
				return;

			// The class to edit is looked up by the target component's site name.
			string className = testTarget.Site.Name;

			FileCodeModel fileCodeModel = ((Document)TextDocument).ProjectItem.FileCodeModel;
			CodeClass TestClass = FindClass(fileCodeModel.CodeElements, className);
			// Each lookup that fails below ends the command silently, with no message.
			if (TestClass == null)
				return;

			CodeFunction LastMethod = FindLastMethod(TestClass.Members);
			if (LastMethod == null)
				return;

			TextView TextView = CodeRush.TextViews.Active;
			if (TextView == null)
				return;

			// The caret goes to the end point of the last method. The line break then places the
			// expansion after that method.
			TextView.Caret.MoveTo(LastMethod.EndPoint.Line, LastMethod.EndPoint.DisplayColumn);
			TextView.Caret.Insert("\r\n");
			CodeRush.TextExpansions.Insert(GenerateTestCode(), true);
		}
	}
}
