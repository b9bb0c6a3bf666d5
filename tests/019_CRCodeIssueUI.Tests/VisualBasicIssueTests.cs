using System;
using System.Collections.Generic;
using System.Reflection;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.VB;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class VisualBasicIssueTests
	{
		// With the providers' and the code smell engine's plug-ins made as the loader makes them over the started core, the
		// provider the core's list gives finds the empty catch of a Visual Basic file (parsed by 044's VB parser) at its
		// Catch keyword (an issue with an empty range would be dropped by the core's check).
		[Fact]
		public void EmptyCatchOfAVisualBasicFile_IsFoundAtItsKeyword() {
			const string code = "Module Shop\n    Function Total() As Integer\n        Try\n            Return Total()\n        Catch\n        End Try\n        Return 0\n    End Function\nEnd Module\n";
			ViewOutlineTests.StartEditor();
			try {
				SourceFile file = (SourceFile)new VB10Parser().ParseString(code);
				Type manager = typeof(DevExpress.CodeRush.VSCore.Manager);
				FieldInfo state = manager.GetField("g_State", BindingFlags.NonPublic | BindingFlags.Static);
				state.SetValue(null, Enum.Parse(state.FieldType, "Initialized"));
				manager.GetField("g_MenuManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DevExpress.CodeRush.Menus.DefaultMenuManager());
				using (CodeIssueProviders providers = new CodeIssueProviders())
				using (CodeSmellEnginePlugIn engine = new CodeSmellEnginePlugIn()) {
					try {
						CodeIssueProvider provider = CodeIssueProviderList.Get("Catch block is empty");
						CodeIssue issue = Assert.Single(new List<CodeIssue>(provider.GetCodeIssues(file)));
						Assert.Equal("Catch block is empty", issue.Message);
						Assert.Equal(new SourceRange(5, 9, 5, 14), issue.Range);
					}
					finally {
						engine.FinalizePlugIn();
						providers.FinalizePlugIn();
					}
				}
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}
	}
}
