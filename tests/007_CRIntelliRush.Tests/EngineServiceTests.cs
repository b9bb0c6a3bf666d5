using System;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using CR_IntelliRush;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.IntelliRush.Core;
using Xunit;

namespace CR_IntelliRush.Tests
{
	// The overloads the IntelliRush popup lists for a call, found by the engine service on a tree
	// CSharp30Parser builds, through 044's source tree resolver.
	public class EngineServiceTests : IDisposable
	{
		const string Code =
			"namespace Shop {\n" +
			"  class Basket { public virtual int Add(int a) { return a; } public int Add(string s) { return 0; } }\n" +
			"  class Cart : Basket {\n" +
			"    public override int Add(int a) { return a; }\n" +
			"    public int Add(int a, int b) { return a + b; }\n" +
			"    void Use(Cart cart) { int t = cart.Add(1); }\n" +
			"  }\n" +
			"}\n";

		// The resolver asks the IDE's source model, language and profiling services, which the host hands in;
		// and the source tree resolver plug-in (133) registers the resolver;
		// each service hands out the active solution, answers the language questions as the C# language service
		// does for this code, and every other call with the default value.
		class Host<T> : RealProxy
		{
			readonly SolutionElement _Solution;
			Host(SolutionElement solution) : base(typeof(T)) { _Solution = solution; }
			public static T Make(SolutionElement solution) { return (T)new Host<T>(solution).GetTransparentProxy(); }
			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				Type type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
				object result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
				if (call.MethodName == "get_ActiveSolution")
					result = _Solution;
				else if (call.MethodName == "GetSimpleName")
					result = ((string)call.InArgs[0]).Substring(((string)call.InArgs[0]).LastIndexOf('.') + 1);
				else if (call.MethodName == "IsBuiltInType")
					result = (string)call.InArgs[0] == "int" || (string)call.InArgs[0] == "string";
				else if (call.MethodName == "GetFullTypeName")
					result = (string)call.InArgs[0] == "int" ? "System.Int32" : (string)call.InArgs[0] == "string" ? "System.String" : call.InArgs[0];
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		readonly SourceFile _File = new SourceFile("/src/shop.cs");

		public EngineServiceTests()
		{
			ParserContext context = new ParserContext();
			context.SourceFile = _File;
			using (SourceStringReader reader = new SourceStringReader(Code))
				new CSharp30Parser().Parse(context, reader);
			SolutionElement solution = new SolutionElement("Shop");
			ProjectElement project = new ProjectElement("Shop", "/src/Shop.csproj");
			project.AddSourceFile(_File);
			solution.AddProject(project);
			ParserServices.RegisterSourceModelService(Host<ISourceModelService>.Make(solution));
			ParserServices.RegisterLanguageService(Host<ILanguageService>.Make(solution));
			ParserServices.RegisterProfilingService(Host<IProfilingService>.Make(solution));
			ParserServices.RegisterSourceTreeResolver(new SourceTreeResolver());
			ProjectSourceModelCache sourceModel = (ProjectSourceModelCache)project.SourceModel;
			sourceModel.LoadCoreAssembly();
			((MetaDataAssemblyModel)sourceModel.CoreAssembly.AssemblyModel).Load();
			sourceModel.ForceBuildProjectSymbols(_File);
		}

		public void Dispose()
		{
			ParserServices.UnregisterSourceModelService();
			ParserServices.UnregisterLanguageService();
			ParserServices.UnregisterProfilingService();
			ParserServices.UnregisterSourceTreeResolver();
		}

		static LanguageElement Find(LanguageElement root, Func<LanguageElement, bool> match)
		{
			if (match(root))
				return root;
			foreach (LanguageElement child in root.Nodes.OfType<LanguageElement>().Concat(root.DetailNodes.OfType<LanguageElement>()))
			{
				LanguageElement found = Find(child, match);
				if (found != null)
					return found;
			}
			return null;
		}

		[Fact]
		public void FindMethods_ListsTheOverloadsOfTheCalledTypeAndItsBase_DroppingOverriddenOnes()
		{
			LanguageElement call = Find(_File, e => e.Name == "Add" && e.ElementType != LanguageElementType.Method);
			EngineService engine = new EngineService();

			Assert.True(engine.Setup(call));
			IMethod[] overloads = engine.FindMethods("Add").ToArray();

			Assert.Equal(new[] { "Cart(a)", "Cart(a,b)", "Basket(s)" },
				overloads.Select(m => m.ParentTypeName + "(" + string.Join(",", m.Parameters.Select(p => p.Name)) + ")").ToArray());
			Assert.Equal("Cart", engine.FindType().Name);
		}
	}
}
