using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;

namespace UnitTestPlugIns.Tests
{
	// C# code parsed by 082's parser into a project of a solution, its symbols built, with the core
	// started as the host starts it: a test plug-in created then registers its test providers with
	// the core, and they answer for the parsed types and methods through the core's resolver.
	// The resolver asks the IDE's source model, language and profiling services, which the host
	// hands in; here each hands out the solution and answers the language questions the C#
	// language service answers for this code, and every other call with the default value.
	public sealed class ParsedProject : IDisposable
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
				// the core's source model answers a declaration through its resolver
				if (call.MethodName == "get_ActiveSolution")
					result = _Solution;
				else if (call.MethodName == "GetSimpleName")
					result = ((string)call.InArgs[0]).Substring(((string)call.InArgs[0]).LastIndexOf('.') + 1);
				else if (call.MethodName == "GetFullTypeName")
					result = call.InArgs[0];
				else if (call.MethodName == "GetDeclaration" && call.InArgs.Length == 2 && call.InArgs[1] is bool)
					result = new SourceTreeResolver().GetDeclaration((IElement)call.InArgs[0]);
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		public readonly SourceFile File;
		public readonly ProjectElement Project;
		public readonly SourceTreeResolver Resolver;

		public ParsedProject(string code, params string[] references)
		{
			SolutionElement solution = new SolutionElement("Shop");
			ParserServices.RegisterSourceModelService(Host<ISourceModelService>.Make(solution));
			ParserServices.RegisterLanguageService(Host<ILanguageService>.Make(solution));
			ParserServices.RegisterProfilingService(Host<IProfilingService>.Make(solution));
			Project = new ProjectElement("Shop.Tests", "/src/Shop.Tests.csproj");
			// a file of the project on disk, as the project's loader adds it: the symbols and the
			// reference search find the file's elements through it
			File = Project.AddDiskFile("/src/Tests.cs", false);
			ParserContext context = new ParserContext();
			context.SourceFile = File;
			using (SourceStringReader reader = new SourceStringReader(code))
				new CSharp30Parser().Parse(context, reader);
			Project.AddSourceFile(File);
			foreach (string reference in references)
				Project.AddDetailNode(new AssemblyReference(new AssemblyName(reference)));
			solution.AddProject(Project);
			// as the host does for a project: its core library (for System.Attribute) and the symbols
			// of the parsed file
			ProjectSourceModelCache sourceModel = (ProjectSourceModelCache)Project.SourceModel;
			sourceModel.LoadCoreAssembly();
			((MetaDataAssemblyModel)sourceModel.CoreAssembly.AssemblyModel).Load();
			sourceModel.ForceBuildProjectSymbols(File);
			Resolver = new SourceTreeResolver();
			CodeRush.SetupServiceManager(new ServiceManager());
			CodeRush.AddState(CodeRushState.Initialized, CodeRushStateCause.Host);
		}

		public void Dispose()
		{
			CodeRush.RemoveState(CodeRushState.Initialized, CodeRushStateCause.Host);
			ParserServices.UnregisterSourceModelService();
			ParserServices.UnregisterLanguageService();
			ParserServices.UnregisterProfilingService();
		}

		// The test provider the core holds under the name.
		public static UnitTestProvider Provider(string name)
		{
			return (UnitTestProvider)CodeRush.PlugInExtensions.Find("UnitTestProvider", name).Single();
		}

		public ITypeElement Type(string name)
		{
			return File.GetElementEnumerator(new ElementTypeFilter(LanguageElementType.Class)).Cast<ITypeElement>().Single(t => t.Name == name);
		}

		// The tests the provider finds in the type, as the test runner collects them.
		public TestMethodCollection Tests(UnitTestProvider provider, string type)
		{
			TestMethodCollection result = new TestMethodCollection();
			foreach (IMemberElement member in Type(type).AllChildren.OfType<IMemberElement>())
				if (provider.QualifiesAsTestMethod(member))
					provider.AddTestMethodIfPossible(member, Type(type), File, result, Resolver);
			return result;
		}
	}
}
