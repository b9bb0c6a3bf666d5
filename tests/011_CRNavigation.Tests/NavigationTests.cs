using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using CR_Navigation.NavExt;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using Xunit;

namespace CR_Navigation.Tests
{
	// C# code parsed by 082's parser into a project of a solution, its symbols built; the IDE's
	// source model, language and profiling services hand out the solution, the source model
	// answers a declaration as the core's does, and every other call gets the default value.
	public class NavigationTests
	{
		class Host<T> : RealProxy
		{
			readonly SolutionElement _Solution;
			Host(SolutionElement solution) : base(typeof(T)) { _Solution = solution; }
			public static T Make(SolutionElement solution) { return (T)new Host<T>(solution).GetTransparentProxy(); }
			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				Type type = ((MethodInfo)call.MethodBase).ReturnType;
				object result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
				if (call.MethodName == "get_ActiveSolution")
					result = _Solution;
				// the core's source model answers a declaration through its resolver
				else if (call.MethodName == "GetDeclaration" && call.InArgs.Length == 2 && call.InArgs[1] is bool)
					result = new SourceTreeResolver().GetDeclaration((IElement)call.InArgs[0]);
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		static T Find<T>(LanguageElement parent, string name) where T : LanguageElement
		{
			return parent.Nodes.OfType<T>().Single(n => n.Name == name);
		}

		[Fact]
		public void DeclarationProvider_JumpsFromAReferenceToTheDeclarationOfItsField()
		{
			SolutionElement solution = new SolutionElement("Shop");
			ProjectElement project = new ProjectElement("Shop", "/src/Shop.csproj");
			solution.AddProject(project);
			// the core's services, when another test started it, are put back after
			ISourceModelService sourceModel = ParserServices.HasSourceModelService ? ParserServices.SourceModelService : null;
			ILanguageService language = ParserServices.HasLanguageService ? ParserServices.LanguageService : null;
			IProfilingService profiling = ParserServices.HasProfilingService ? ParserServices.ProfilingService : null;
			ParserServices.RegisterSourceModelService(Host<ISourceModelService>.Make(solution));
			ParserServices.RegisterLanguageService(Host<ILanguageService>.Make(solution));
			ParserServices.RegisterProfilingService(Host<IProfilingService>.Make(solution));
			try
			{
				// the project's file on disk, parsed, as the symbols of a project are built
				SourceFile file = project.AddDiskFile("/src/Cart.cs", false);
				ParserContext context = new ParserContext();
				context.SourceFile = file;
				using (SourceStringReader reader = new SourceStringReader(
					"namespace Shop {\n class Cart {\n  int total;\n  void Reset() {\n   total = 1;\n   missing = 2;\n  }\n }\n}"))
					new CSharp30Parser().Parse(context, reader);
				Class cart = Find<Class>(Find<Namespace>(file, "Shop"), "Cart");
				Method reset = Find<Method>(cart, "Reset");
				Expression reference = ((Assignment)reset.Nodes[0]).LeftSide;
				Expression missing = ((Assignment)reset.Nodes[1]).LeftSide;
				project.SourceModel.ForceBuildProjectSymbols(file);
				JumpToDeclarationNavHelper helper = new JumpToDeclarationNavHelper(reference);
				helper.Caret = reference.Range.Start;
				Assert.True(helper.AvailableJump());
				IElement target = Assert.Single(helper.NavigableElements);
				Assert.Same(Find<Variable>(cart, "total"), target);
				Assert.Equal("total at 3", Assert.Single(helper.NavigableElementsDesctiption));

				// no jump from a name that declares nothing, nor with the caret off the reference's line
				JumpToDeclarationNavHelper unresolved = new JumpToDeclarationNavHelper(missing);
				unresolved.Caret = missing.Range.Start;
				Assert.False(unresolved.AvailableJump());
				helper = new JumpToDeclarationNavHelper(reference);
				helper.Caret = missing.Range.Start;
				Assert.False(helper.AvailableJump());
			}
			finally
			{
				if (sourceModel == null) ParserServices.UnregisterSourceModelService(); else ParserServices.RegisterSourceModelService(sourceModel);
				if (language == null) ParserServices.UnregisterLanguageService(); else ParserServices.RegisterLanguageService(language);
				if (profiling == null) ParserServices.UnregisterProfilingService(); else ParserServices.RegisterProfilingService(profiling);
			}
		}
	}
}
