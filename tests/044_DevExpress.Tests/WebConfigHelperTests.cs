using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class WebConfigHelperTests
	{
		// A project keeps its disk files in a manager made with the IDE's language service; this one
		// answers every call with the default value.
		class LanguageService : RealProxy
		{
			LanguageService() : base(typeof(ILanguageService)) { }
			public static ILanguageService Make() { return (ILanguageService)new LanguageService().GetTransparentProxy(); }
			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				Type type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
				object result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		[Fact]
		public void RazorPageBaseClass_IsReadFromPagesElementWithoutChildren()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			string views = Path.Combine(folder, "Views");
			Directory.CreateDirectory(views);
			ParserServices.RegisterLanguageService(LanguageService.Make());
			try
			{
				string config = Path.Combine(views, "web.config");
				File.WriteAllText(config, "<configuration><system.web.webPages.razor>" +
					"<pages pageBaseType=\"App.ViewBase\" /></system.web.webPages.razor></configuration>");
				ProjectElement project = new ProjectElement("App", Path.Combine(folder, "App.csproj"));
				project.AddDiskFile(config, false);

				Assert.Equal("App.ViewBase", WebConfigHelper.GetRazorPageBaseClass(project));
			}
			finally
			{
				ParserServices.UnregisterLanguageService();
				Directory.Delete(folder, true);
			}
		}
	}
}
