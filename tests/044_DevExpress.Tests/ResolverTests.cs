using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class ResolverTests
	{
		// The resolver asks the IDE's source model, language and profiling services, which the host hands in;
		// here each hands out the active solution and answer every other call with the default value.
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

		// a.cs > namespace Shop > class Cart { int total; void Reset() { total = 1; missing = 2; } }
		[Fact]
		public void FieldReference_ResolvesToTheFieldDeclaration()
		{
			SourceFile file = new SourceFile("/src/a.cs");
			Namespace shop = new Namespace("Shop");
			Class cart = new Class("Cart");
			Variable total = new Variable("int", "total");
			Method reset = new Method("Reset");
			ElementReferenceExpression reference = new ElementReferenceExpression("total");
			ElementReferenceExpression missing = new ElementReferenceExpression("missing");
			file.AddNode(shop);
			shop.AddNode(cart);
			cart.AddNode(total);
			cart.AddNode(reset);
			reset.AddNode(new Assignment(reference, new PrimitiveExpression("1")));
			reset.AddNode(new Assignment(missing, new PrimitiveExpression("2")));

			SolutionElement solution = new SolutionElement("Shop");
			ProjectElement project = new ProjectElement("Shop", "/src/Shop.csproj");
			project.AddSourceFile(file);
			solution.AddProject(project);

			ParserServices.RegisterSourceModelService(Host<ISourceModelService>.Make(solution));
			ParserServices.RegisterLanguageService(Host<ILanguageService>.Make(solution));
			ParserServices.RegisterProfilingService(Host<IProfilingService>.Make(solution));
			try
			{
				project.SourceModel.ForceBuildProjectSymbols(file);  // as the host does for a parsed file
				ISourceTreeResolver resolver = new SourceTreeResolver();
				// the project's symbols hold a lite copy of each declaration
				IElement found = resolver.GetDeclaration(reference);
				Assert.IsAssignableFrom<IFieldElement>(found);
				Assert.Equal("total", found.Name);
				Assert.Equal("Cart", found.Parent.Name);
				Assert.Null(resolver.GetDeclaration(missing));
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
