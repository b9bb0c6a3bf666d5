using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Refactor_Visibilities from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Make Member Static is not offered on a method that uses an instance field, in a lone file or in a solution: 044's
		/// CheckCanBeStatic looked at the method's direct children only (not the references in its statements), took a
		/// field of the full model for a local (it is a declaration statement too), and told the field's type from the
		/// method's by reference (the solution's declaration is another object of the same type).
		/// </summary>
		[Fact]
		public void MakeMemberStatic_IsNotOfferedOnAMethodThatUsesAnInstanceField()
		{
			const string code = "class Account\n{\n  int balance;\n  public void Add(int amount)\n  {\n    balance = balance + amount * 2;\n  }\n}";
			string solution = WriteOneFileSolution("Account.cs", code);
			string file = Path.Combine(_Home, "Account.cs");
			File.WriteAllText(file, code);

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "Account.cs") + ":\n" + code, Run(solution, "SmartTagExecute", "A/Account.cs:4:15", "Make Member Static").Replace("\r\n", "\n"));
			Assert.Contains("  public void Add(int amount)\n", Run(file, "SmartTagExecute", "4:15", "Make Member Static").Replace("\r\n", "\n"));
		}
	}
}
