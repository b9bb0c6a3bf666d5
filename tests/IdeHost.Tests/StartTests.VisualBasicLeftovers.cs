using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Introduce ForEach Action in Visual Basic, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Introduce ForEach Action on a Visual Basic loop whose body is one call of a Sub taking the loop variable passes
		/// the Sub itself (AddressOf), the only form the provider is offered for in Visual Basic: it took a Function's
		/// signature for the delegate's and read the call's target from its child nodes, where the call has none, so
		/// nothing was written.
		/// </summary>
		[Fact]
		public void IntroduceForEachAction_InVisualBasic_PassesTheSubCalled()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Each.vb");
			File.WriteAllText(file, "Imports System.Collections.Generic\nClass C\n    Sub Show(x As Integer)\n    End Sub\n    Sub M(items As List(Of Integer))\n        For Each item As Integer In items\n            Show(item)\n        Next\n    End Sub\nEnd Class\n");

			string text = Run(file, "SmartTagExecute", "6:9", "Introduce ForEach Action").Replace("\r\n", "\n");

			Assert.Contains("    Sub M(items As List(Of Integer))\n        items.ForEach(AddressOf Show)\n    End Sub\n", text);
		}
	}
}
