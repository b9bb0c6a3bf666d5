using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using DevExpress.ZenmeRix.MetaData;
using Xunit;

namespace DevExpressZenmeRix.Tests {
	[Description("metadata probe")]
	public class MetaDataProbe {
		public string Greet(int count) {
			return "hello " + count;
		}
	}

	internal class InternalMetaDataProbe {
	}

	public class ConstrainedMetaDataProbe<T> where T : EventArgs {
	}

	public interface ICovariantMetaDataProbe<out T> where T : class {
	}

	public class ScopeManagerTests {
		static string TestAssemblyPath {
			get { return typeof(MetaDataProbe).Assembly.Location; }
		}
		static ITypeInfo FindProbe(IMetaDataScope scope) {
			return scope.Assembly.GetTypes().Single(t => t.FullName == typeof(MetaDataProbe).FullName);
		}
		static string SaveAssembly(Action<ModuleBuilder> define) {
			string directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Emitted"), AssemblyBuilderAccess.Save, directory);
			define(builder.DefineDynamicModule("Emitted", "Emitted.dll"));
			builder.Save("Emitted.dll");
			return Path.Combine(directory, "Emitted.dll");
		}

		static string SaveModuleWithGuids(Guid first, Guid mvid) {
			MetadataBuilder metadata = new MetadataBuilder();
			metadata.GetOrAddGuid(first);
			metadata.AddModule(0, metadata.GetOrAddString("Guids.dll"), metadata.GetOrAddGuid(mvid), default(GuidHandle), default(GuidHandle));
			metadata.AddAssembly(metadata.GetOrAddString("Guids"), new Version(1, 0, 0, 0), default(StringHandle), default(BlobHandle), 0, AssemblyHashAlgorithm.Sha1);
			metadata.AddTypeDefinition(0, default(StringHandle), metadata.GetOrAddString("<Module>"), default(EntityHandle), MetadataTokens.FieldDefinitionHandle(1), MetadataTokens.MethodDefinitionHandle(1));
			BlobBuilder image = new BlobBuilder();
			new ManagedPEBuilder(PEHeaderBuilder.CreateLibraryHeader(), new MetadataRootBuilder(metadata), new BlobBuilder()).Serialize(image);
			string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, "Guids.dll");
			File.WriteAllBytes(path, image.ToArray());
			return path;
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
		public void ListsOnlyTheTypesOfTheVisibilitiesAsked() {
			IMetaDataScope scope = ScopeManager.FromFile(TestAssemblyPath, ScopeOptions.OpenLocal | ScopeOptions.LoadInternalElements);
			try {
				string name = typeof(InternalMetaDataProbe).FullName;
				Assert.DoesNotContain(scope.Assembly.GetTypes(), t => t.FullName == name);
				Assert.Contains(scope.Assembly.GetTypes(new TypeMatchOptions { Assembly = true }), t => t.FullName == name);
			}
			finally {
				scope.Close(true);
			}
		}

		[Fact]
		public void SkipsInternalTypesWhenInternalElementsAreNotLoaded() {
			IMetaDataScope scope = ScopeManager.FromFile(TestAssemblyPath, ScopeOptions.OpenLocal);
			try {
				string name = typeof(InternalMetaDataProbe).FullName;
				Assert.DoesNotContain(scope.Assembly.GetTypes(new TypeMatchOptions { Assembly = true }), t => t.FullName == name);
				Assert.True(scope.IsInvisibleType(name));
			}
			finally {
				scope.Close(true);
			}
		}

		[Fact]
		public void ResolvesAGenericConstraintOnATypeOfAnotherAssembly() {
			IMetaDataScope scope = ScopeManager.FromFile(TestAssemblyPath, ScopeOptions.OpenLocal);
			try {
				ITypeInfo probe = scope.Assembly.GetTypes().Single(t => t.FullName == typeof(ConstrainedMetaDataProbe<>).FullName);
				ITypeInfo constraint = ((IGenericParamInfo)probe.GenericArguments.Single()).GenericParamConstraints.Single();
				Assert.NotNull(constraint);
				Assert.Equal(typeof(EventArgs).FullName, constraint.FullName);
			}
			finally {
				scope.Close(true);
			}
		}

		[Fact]
		public void ReadsTheVarianceOfATypeParameterThatAlsoHasAConstraint() {
			IMetaDataScope scope = ScopeManager.FromFile(TestAssemblyPath, ScopeOptions.OpenLocal);
			try {
				ITypeInfo probe = scope.Assembly.GetTypes().Single(t => t.FullName == typeof(ICovariantMetaDataProbe<>).FullName);
				Assert.Equal(TypeParameterDirection.Covariant, ((IGenericParamInfo)probe.GenericArguments.Single()).TypeParameterDirection);
			}
			finally {
				scope.Close(true);
			}
		}

		[Fact]
		public void FindsATypeOfAReferencedAssembly() {
			string path = SaveAssembly(module => module.DefineType("Sample", TypeAttributes.Public, typeof(EventArgs)).CreateType());
			IMetaDataScope scope = ScopeManager.FromFile(path, ScopeOptions.OpenLocal | ScopeOptions.LoadAssemblyReferences);
			try {
				ITypeInfo type = scope.FindType(typeof(EventArgs).FullName);
				Assert.NotNull(type);
				Assert.Equal("mscorlib", type.Assembly.Name);
			}
			finally {
				scope.Close(true);
				Directory.Delete(Path.GetDirectoryName(path), true);
			}
		}

		[Fact]
		public void ReadsTheBytesOfEachManifestResource() {
			string path = SaveAssembly(module => {
				module.DefineManifestResource("first", new MemoryStream(new byte[] { 1, 2, 3 }), ResourceAttributes.Public);
				module.DefineManifestResource("second", new MemoryStream(new byte[] { 4, 5 }), ResourceAttributes.Public);
			});
			IMetaDataScope scope = ScopeManager.FromFile(path, ScopeOptions.OpenLocal);
			try {
				byte[][] data = scope.Assembly.ManifestResources.Select(r => r.FileData).ToArray();
				Assert.Contains(data, d => d.SequenceEqual(new byte[] { 4, 5 }));
			}
			finally {
				scope.Close(true);
				Directory.Delete(Path.GetDirectoryName(path), true);
			}
		}

		[Fact]
		public void ReadsTheModuleVersionIdStoredAfterAnotherGuid() {
			Guid mvid = new Guid("0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0");
			string path = SaveModuleWithGuids(new Guid("11111111-2222-3333-4444-555555555555"), mvid);
			IMetaDataScope scope = ScopeManager.FromFile(path, ScopeOptions.OpenLocal);
			try {
				Assert.Equal(mvid, scope.Module.MVID);
			}
			finally {
				scope.Close(true);
				Directory.Delete(Path.GetDirectoryName(path), true);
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
