using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using DevExpress.ZenmeRix.MetaData;
using Xunit;

namespace DevExpressZenmeRix.Tests {
	[Description("metadata probe")]
	public class MetaDataProbe {
		public string Greet(int count) {
			return "hello " + count;
		}
	}

	public class ScopeManagerTests {
		static string TestAssemblyPath {
			get { return typeof(MetaDataProbe).Assembly.Location; }
		}
		static ITypeInfo FindProbe(IMetaDataScope scope) {
			return scope.Assembly.GetTypes().Single(t => t.FullName == typeof(MetaDataProbe).FullName);
		}

		[Fact]
		public void ReadsTypesMethodsAndAttributesOfABuiltAssembly() {
			IMetaDataScope scope = ScopeManager.FromFile(TestAssemblyPath, ScopeOptions.OpenLocal);
			try {
				Assert.Equal(typeof(MetaDataProbe).Assembly.GetName().Name, scope.Assembly.Name);
				ITypeInfo probe = FindProbe(scope);
				Assert.Contains(probe.Methods, m => m.Name == "Greet");
				ICustomAttributeInfo description = probe.GetCustomAttributes(false)
					.Single(a => a.Type.FullName == typeof(DescriptionAttribute).FullName);
				Assert.Equal("metadata probe", description.Arguments.Single().Value);
			}
			finally {
				scope.Close(true);
			}
		}

		[Fact]
		public void DecodesMethodBodiesIntoInstructions() {
			IMetaDataScope scope = ScopeManager.FromFile(TestAssemblyPath, ScopeOptions.OpenLocal | ScopeOptions.LoadMethodBodies);
			try {
				IMethodInfo greet = FindProbe(scope).Methods.Single(m => m.Name == "Greet");
				Instruction load = greet.Instructions.First(i => i.OpCode == System.Reflection.Emit.OpCodes.Ldstr);
				Assert.Equal("hello ", load.Argument);
				Assert.Equal(System.Reflection.Emit.OpCodes.Ret, greet.Instructions.Last().OpCode);
			}
			finally {
				scope.Close(true);
			}
		}

		[Fact]
		public void RejectsAFileThatIsNotAnAssembly() {
			string path = Path.GetTempFileName();
			try {
				File.WriteAllText(path, "This is plain text, not a portable executable.");
				ArgumentException e = Assert.Throws<ArgumentException>(() => ScopeManager.FromFile(path, ScopeOptions.OpenLocal));
				Assert.Contains("MS-DOS signature", e.Message);
			}
			finally {
				File.Delete(path);
			}
		}
	}
}
