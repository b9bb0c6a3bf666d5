using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Html;
using Xunit;

namespace StructuralParser.Tests
{
	public class XamlResolvingHelperTests
	{
		// The IDE's source model, language and profiling services, as the host hands them in: each hands out the active
		// solution and answers every other call with the default value.
		class Host<T> : RealProxy
		{
			readonly SolutionElement _Solution;
			Host(SolutionElement solution) : base(typeof(T)) { _Solution = solution; }
			public static T Make(SolutionElement solution) { return (T)new Host<T>(solution).GetTransparentProxy(); }
			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				System.Type type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
				object result = type.IsValueType && type != typeof(void) ? System.Activator.CreateInstance(type) : null;
				if (call.MethodName == "get_ActiveSolution")
					result = _Solution;
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		// Without a caret, the element of the markup's snapshot is looked up at the attribute's own position.
		[Fact]
		public void ResolveParentXamlEntity_WithoutACaret_LooksUpTheElementAtItsOwnPosition()
		{
			SolutionElement solution = new SolutionElement("App");
			ProjectElement project = new ProjectElement("App", "/src/App/App.csproj");
			solution.AddProject(project);
			ParserServices.RegisterSourceModelService(Host<ISourceModelService>.Make(solution));
			ParserServices.RegisterLanguageService(Host<ILanguageService>.Make(solution));
			ParserServices.RegisterProfilingService(Host<IProfilingService>.Make(solution));
			try
			{
				SourceFile file = project.AddDiskFile("/src/App/MainWindow.xaml", false);
				ParserContext context = new ParserContext();
				context.SourceFile = file;
				using (SourceStringReader reader = new SourceStringReader("<Window x:Class=\"App.MainWindow\"\n        xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">\n  <Button Content=\"OK\" />\n</Window>"))
					new HtmlParser(true).Parse(context, reader);
				project.AddSourceFile(file);
				project.SourceModel.ForceBuildProjectSymbols(file);  // as the host does for a parsed file
				HtmlAttribute content = new ElementEnumerable(file, typeof(HtmlAttribute), true).Cast<HtmlAttribute>().Single(a => a.Name == "Content");

				IElement snapshotElement;
				XamlResolvingHelper.ResolveParentXamlEntity(new SourceTreeResolver(), content, out snapshotElement);

				Assert.NotNull(snapshotElement);
				Assert.True(SourceModelUtils.IsXamlFile(snapshotElement.FirstFile));
			}
			finally
			{
				ParserServices.UnregisterSourceModelService();
				ParserServices.UnregisterLanguageService();
				ParserServices.UnregisterProfilingService();
			}
		}
	}
}
