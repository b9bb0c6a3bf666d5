using System;
using System.Collections.Generic;
using Castle.DynamicProxy;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;
using Property = EnvDTE.Property;
using Xunit;
using Assert = Xunit.Assert;

namespace RalsaBex.Tests
{
	public class VBProjectLoaderTests
	{
		[Fact]
		public void Defines_AreTheProjectsSymbolsThenItsConstants()
		{
			Dictionary<string, object> configuration = new Dictionary<string, object> {
				{ "DefineDebug", true }, { "DefineTrace", false }, { "PlatformTarget", "AnyCPU" }, { "DebugSymbols", false },
				{ "DefineConstants", "LEVEL=2, debug=LEVEL + 1, Name=\"x\" & \"y\", Flag" } };
			Project project = CreateProject(new Dictionary<string, object> { { "MyType", "Console" } }, configuration);

			Dictionary<string, object> defines = new TestLoader().Defines(project);

			Assert.Equal(3L, ((IntNum)defines["DEBUG"]).Item);
			Assert.Equal(2L, ((IntNum)defines["LEVEL"]).Item);
			Assert.False(defines.ContainsKey("TRACE"));
			Assert.Equal("AnyCPU", defines["PLATFORM"]);
			Assert.Equal("Release", defines["CONFIG"]);
			Assert.Equal("Console", defines["_MYTYPE"]);
			Assert.Equal("exe", defines["TARGET"]);
			Assert.Equal("xy", defines["NAME"]);
			Assert.Equal(true, defines["FLAG"]);
		}

		[Fact]
		public void Options_FallBackToTheDefaults()
		{
			Project project = CreateProject(new Dictionary<string, object> { { "OptionStrict", true }, { "OptionInfer", "maybe" } }, new Dictionary<string, object>());
			ProjectElement element = new VBProjectElement("Test");
			element.OptionStrict = OptionStrict.Off;
			element.OptionInfer = OptionInfer.On;

			new VBProjectLoader().ReloadOptions(element, project);

			Assert.Equal(OptionStrict.On, element.OptionStrict);
			Assert.Equal(OptionInfer.Off, element.OptionInfer);
			Assert.Equal(OptionExplicit.On, element.OptionExplicit);
		}

		class TestLoader : VBProjectLoader
		{
			public Dictionary<string, object> Defines(Project project)
			{
				return ReadDefines(project);
			}
		}

		// The IDE's project: its properties, and its active configuration's. A property that isn't
		// listed throws, as the IDE's Properties.Item does.
		static Project CreateProject(Dictionary<string, object> projectProperties, Dictionary<string, object> configurationProperties)
		{
			Configuration configuration = Fake<Configuration>(name => name == "get_Properties" ? CreateProperties(configurationProperties) : null);
			ConfigurationManager manager = Fake<ConfigurationManager>(name => name == "get_ActiveConfiguration" ? configuration : null);
			Properties properties = CreateProperties(projectProperties);
			return Fake<Project>(name => name == "get_ConfigurationManager" ? manager : name == "get_Properties" ? (object)properties : null);
		}
		static Properties CreateProperties(Dictionary<string, object> values)
		{
			return Fake<Properties>((name, args) =>
			{
				if (name != "Item")
					return null;
				object value;
				if (!values.TryGetValue((string)args[0], out value))
					throw new ArgumentException((string)args[0]);
				return Fake<Property>(member => member == "get_Value" ? value : null);
			});
		}
		static readonly ProxyGenerator _Generator = new ProxyGenerator();
		static T Fake<T>(Func<string, object> answer) where T : class
		{
			return Fake<T>((name, args) => answer(name));
		}
		static T Fake<T>(Func<string, object[], object> answer) where T : class
		{
			return _Generator.CreateInterfaceProxyWithoutTarget<T>(new Answer(answer));
		}
		class Answer : IInterceptor
		{
			readonly Func<string, object[], object> _Answer;
			public Answer(Func<string, object[], object> answer)
			{
				_Answer = answer;
			}
			public void Intercept(IInvocation invocation)
			{
				invocation.ReturnValue = _Answer(invocation.Method.Name, invocation.Arguments);
			}
		}
	}
}
