using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using Xunit;

namespace StructuralParser.CSharp.Tests
{
	// References through a qualifier and calls with arguments, on a tree CSharp30Parser builds,
	// resolved through 044's SourceTreeResolver.
	public class ResolverTests : IDisposable
	{
		const string Code =
			"namespace Shop {\n" +
			"  class Item { public int Price; int secret; }\n" +
			"  class Cart {\n" +
			"    int total;\n" +
			"    int Add(int a) { return a; }\n" +
			"    int Add(int a, int b) { return a + b; }\n" +
			"    void Reset(Item item) { this.total = 1; total = item.Price; Item other = item; total = other.Price; total = Add(1, 2); total = Add(3); total = this.missing; total = item.secret; }\n" +
			"  }\n" +
			"}\n";

		// The resolver asks the IDE's source model, language and profiling services, which the host hands in;
		// here each hands out the active solution, answers the language questions as the C# language
		// service does for this code (a member's simple name, the built-in int), and every other call
		// with the default value.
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
					result = (string)call.InArgs[0] == "int";
				else if (call.MethodName == "GetFullTypeName")
					result = (string)call.InArgs[0] == "int" ? "System.Int32" : call.InArgs[0];
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		readonly Method _Reset;
		readonly ISourceTreeResolver _Resolver;

		public ResolverTests()
		{
			SourceFile file = new SourceFile("/src/a.cs");
			ParserContext context = new ParserContext();
			context.SourceFile = file;
			using (SourceStringReader reader = new SourceStringReader(Code))
				new CSharp30Parser().Parse(context, reader);
			foreach (object node in file.Nodes)
				if (node is Namespace)
					foreach (object type in ((Namespace)node).Nodes)
						if (type is Class && ((Class)type).Name == "Cart")
							foreach (object member in ((Class)type).Nodes)
								if (member is Method && ((Method)member).Name == "Reset")
									_Reset = (Method)member;

			SolutionElement solution = new SolutionElement("Shop");
			ProjectElement project = new ProjectElement("Shop", "/src/Shop.csproj");
			project.AddSourceFile(file);
			solution.AddProject(project);
			ParserServices.RegisterSourceModelService(Host<ISourceModelService>.Make(solution));
			ParserServices.RegisterLanguageService(Host<ILanguageService>.Make(solution));
			ParserServices.RegisterProfilingService(Host<IProfilingService>.Make(solution));
			// as the host does for a project: its core library (for the literals' and parameters' int)
			// and the symbols of the parsed file
			ProjectSourceModelCache sourceModel = (ProjectSourceModelCache)project.SourceModel;
			sourceModel.LoadCoreAssembly();
			((MetaDataAssemblyModel)sourceModel.CoreAssembly.AssemblyModel).Load();
			sourceModel.ForceBuildProjectSymbols(file);
			_Resolver = new SourceTreeResolver();
		}

		public void Dispose()
		{
			ParserServices.UnregisterSourceModelService();
			ParserServices.UnregisterLanguageService();
			ParserServices.UnregisterProfilingService();
		}

		Expression Left(int statement) { return ((Assignment)_Reset.Nodes[statement]).LeftSide; }
		Expression Right(int statement) { return ((Assignment)_Reset.Nodes[statement]).Expression; }

		[Fact]
		public void ThisQualifiedField_ResolvesToTheField()
		{
			IElement found = _Resolver.GetDeclaration(Left(0));
			Assert.IsAssignableFrom<IFieldElement>(found);
			Assert.Equal("total", found.Name);
			Assert.Equal("Cart", found.Parent.Name);
			Assert.Null(_Resolver.GetDeclaration(Right(6)));
		}

		[Fact]
		public void FieldOfAParameterOrLocal_ResolvesThroughItsType()
		{
			IElement price = _Resolver.GetDeclaration(Right(1));
			Assert.IsAssignableFrom<IFieldElement>(price);
			Assert.Equal("Price", price.Name);
			Assert.Equal("Item", price.Parent.Name);
			IElement throughLocal = _Resolver.GetDeclaration(Right(3));
			Assert.Equal("Price", throughLocal.Name);
			Assert.Equal("Item", throughLocal.Parent.Name);
			// a private member of another type is not reached from outside it
			Assert.Null(_Resolver.GetDeclaration(Right(7)));
		}

		[Fact]
		public void CallWithArguments_ResolvesToTheOverloadTheArgumentsFit()
		{
			IMethodElement two = Assert.IsAssignableFrom<IMethodElement>(_Resolver.GetDeclaration(Right(4)));
			Assert.Equal("Add", two.Name);
			Assert.Equal("Cart", two.Parent.Name);
			Assert.Equal(2, two.Parameters.Count);
			IMethodElement one = Assert.IsAssignableFrom<IMethodElement>(_Resolver.GetDeclaration(Right(5)));
			Assert.Single(one.Parameters);
		}
	}
}
