using System;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Metadata.MethodBody;
using DevExpress.CodeRush.Metadata.Resolving;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;

namespace DevExpress.CodeRush.Metadata.Tests {
	public class MetadataTests : IDisposable {
		const string Source = @"
using System;
namespace Shapes {
	public class Box<T> {
		public T Value;
		public string Name { get; set; }
		public event EventHandler Changed;
		public int Count(string name, ref int total) {
			for (int i = 0; i < name.Length; i++)
				total += i;
			return total;
		}
		public class Lid { }
	}
	public static class Math2 {
		public static int Add(int a, int b) { return a + b; }
	}
}";
		readonly string directory;
		readonly string path;

		public MetadataTests() {
			directory = Path.Combine(Path.GetTempPath(), "MetadataTests" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(directory);
			path = Path.Combine(directory, "Shapes.dll");
			CSharpCompilation compilation = CSharpCompilation.Create("Shapes", new[] { CSharpSyntaxTree.ParseText(Source) },
				new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) },
				new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Release));
			var result = compilation.Emit(path);
			Assert.True(result.Success, string.Join(Environment.NewLine, result.Diagnostics));
		}
		public void Dispose() {
			try {
				Directory.Delete(directory, true);
			} catch (IOException) {
			}
		}

		[Fact]
		public void TypesAndMembersOfAnAssemblyAreListed() {
			using (IAssemblyItem assembly = AssemblyItem.FromStream(new AssemblyResolver { UseMemoryStreams = true }, path)) {
				Assert.True(assembly.HasMetadata);
				Assert.Equal("Shapes", assembly.Name);
				Assert.StartsWith("Shapes, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", assembly.FullName);
				MetadataReader reader = assembly.Reader;
				DisplayTextBuilder names = assembly.NameBuilder;
				string[] types = reader.TypeDefinitions.Select(h => names.Build(reader.GetTypeDefinition(h))).ToArray();
				Assert.Contains("Shapes.Box<T>", types);
				Assert.Contains("Shapes.Box<T>.Lid", types);
				Assert.Contains("Shapes.Math2", types);

				TypeDefinition box = reader.TypeDefinitions.Select(reader.GetTypeDefinition).Single(t => reader.GetString(t.Name) == "Box`1");
				string[] methods = box.GetMethods().Select(h => names.Build(reader.GetMethodDefinition(h), DisplayTextOptions.MemberDisplayOptions)).ToArray();
				Assert.Contains("Count(string name, ref int total)", methods);
				Assert.Contains("Box()", methods);
				Assert.Contains("Value", box.GetFields().Select(h => names.Build(reader.GetFieldDefinition(h))));
				Assert.Equal(new[] { "Name" }, box.GetProperties().Select(h => names.Build(reader.GetPropertyDefinition(h))).ToArray());
				Assert.Equal(new[] { "Changed" }, box.GetEvents().Select(h => names.Build(reader.GetEventDefinition(h))).ToArray());
				Assert.Equal("System.Object", names.Build(box.BaseType, DisplayTextOptions.FullName));
				Assert.Equal("[mscorlib]System.Object", names.Build(box.BaseType, DisplayTextOptions.FullNameAssemblyRef));
			}
		}

		[Fact]
		public void MethodBodiesAreReadAsInstructions() {
			using (IAssemblyItem assembly = AssemblyItem.FromStream(new AssemblyResolver(), path)) {
				MetadataReader reader = assembly.Reader;
				MethodDefinition add = reader.MethodDefinitions.Select(reader.GetMethodDefinition).Single(m => reader.GetString(m.Name) == "Add");
				Instruction[] instructions = InstructionParser.Parse(InstructionParser.GetMethodBodyBlock(add, assembly.PEReader)).ToArray();
				Assert.Equal(new[] { InstructionTypeCode.Ldarg_0, InstructionTypeCode.Ldarg_1, InstructionTypeCode.Add, InstructionTypeCode.Ret }, instructions.Select(i => i.TypeCode).ToArray());
				Assert.Equal(new[] { 0, 1, 2, 3 }, instructions.Select(i => i.Address).ToArray());

				MethodDefinition count = reader.MethodDefinitions.Select(reader.GetMethodDefinition).Single(m => reader.GetString(m.Name) == "Count");
				Instruction[] loop = InstructionParser.Parse(InstructionParser.GetMethodBodyBlock(count, assembly.PEReader)).ToArray();
				// Each branch lands on an instruction of the body: its target is the end of the branch plus its offset.
				foreach (Instruction branch in loop.Where(i => i.IsBranch)) {
					int target = branch.Address + branch.Size + (branch.Argument is sbyte ? (sbyte)branch.Argument : (int)branch.Argument);
					Assert.Contains(loop, i => i.Address == target);
				}
				Assert.Contains(loop, i => i.IsBranch);
				Instruction call = loop.First(i => i.TypeCode == InstructionTypeCode.Callvirt);
				Assert.Equal("get_Length", names(reader, (Handle)call.Argument));
			}
		}
		static string names(MetadataReader reader, Handle handle) {
			return reader.GetString(reader.GetMemberReference((MemberReferenceHandle)handle).Name);
		}

		[Fact]
		public void ReferencesAndTypesResolveThroughTheResolver() {
			AssemblyResolver resolver = new AssemblyResolver();
			IAssemblyItem resolvedEvent = null;
			resolver.Resolved += item => resolvedEvent = item;
			IAssemblyItem assembly = resolver.Resolve(string.Empty, path);
			Assert.Same(assembly, resolvedEvent);
			Assert.Same(assembly, resolver.Resolve(directory, "Shapes"));

			AssemblyReference mscorlib = assembly.Reader.GetAssemblyReference(assembly.Reader.AssemblyReferences.Single());
			IAssemblyItem core = resolver.Resolve(assembly.GetDirectory(), resolver.CreateAssemblyInfo(mscorlib, assembly.Reader));
			Assert.NotNull(core);
			Assert.True(core.IsMscorlib());
			Assert.Equal(core.FullName, assembly.GetMscorlibFullName());

			TypeDefinition? type = resolver.Resolve(assembly, "System.EventHandler", out IAssemblyItem owner);
			Assert.NotNull(type);
			Assert.Same(core, owner);
			Assert.Null(resolver.Resolve(assembly, "Shapes.Missing", out owner));

			CantResolveEventArgs asked = null;
			resolver.CantResolve += ea => asked = ea;
			Assert.Null(resolver.Resolve(new AssemblyResolvingArgs(directory, resolver.CreateAssemblyInfo("Shapes, Version=2.0.0.0")) { AllowCandidatesResolving = true }));
			Assert.NotNull(asked);
			Assert.Equal("Shapes", asked.Info.Name);
			resolver.ClearScope();
		}
	}
}
