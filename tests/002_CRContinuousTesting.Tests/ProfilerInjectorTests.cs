using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Threading;
using CR_ContinuousTesting.CodeCoverage;
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Profiling;
using CR_ContinuousTesting.Profiling.Injection;
using CR_ContinuousTestingProfiler;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData;
using Xunit;
using Assert = Xunit.Assert;
using IMethodInfo = CR_ContinuousTesting.Core.IMethodInfo;
using IProfilingEngine = CR_ContinuousTesting.Profiling.IProfilingEngine;

namespace CR_ContinuousTesting.Tests
{
	/// <summary>A method whose body has a loop, branches and an exception clause, for the injector to rewrite.</summary>
	public static class Sample
	{
		public static int Sum(int[] values)
		{
			int sum = 0;
			foreach (int value in values)
			{
				if (value > 0)
					sum += value;
				else
					sum -= value;
				sum = sum % 1000;
			}
			try
			{
				sum = checked(sum * 2);
			}
			catch (OverflowException)
			{
				sum = -1;
			}
			return sum;
		}
	}

	public class ProfilerInjectorTests
	{
		// The method's body as the runtime hands it to the profiler: header, code and exception clauses.
		static byte[] ReadBody(string path, int token)
		{
			using (var pe = new PEReader(File.OpenRead(path)))
			{
				int rva = pe.GetMetadataReader().GetMethodDefinition(MetadataTokens.MethodDefinitionHandle(token)).RelativeVirtualAddress;
				int size = pe.GetMethodBody(rva).Size;
				return pe.GetSectionData(rva).GetReader(0, size).ReadBytes(size);
			}
		}

		static int Target(Instruction branch)
		{
			return branch.Offset + branch.InstructionSize + (int)branch.Argument;
		}

		[Fact]
		public void TheInjectorPutsAProbeBeforeEachSequencePoint_BranchesAndClausesStillLeadToTheirInstructions()
		{
			// The session's discovery reads the method and its sequence points, as the communication hands them on.
			string path = typeof(Sample).Assembly.Location;
			IMethodInfo method = new MethodInfoSearcher().DiscoverMethods(path).Single(m => m.TypeName == "Sample" && m.Name == "Sum");
			byte[] source = ReadBody(path, method.Token);
			var builder = new InstructionBuilder();
			const long address = 0x7FFF12345678;
			var generator = new X64DirectInjectionGenerator(address, 0x11000001, builder);
			byte[] body = new Injector(InjectionType.Sequences, builder, generator, new MethodBodyWriter(), method.Sequences, null).Inject(source);

			MethodDefHelper.ReadMethodDefScheme(source, source.Length, out MethodHeader oldHeader, out List<Instruction> old, out List<ExceptionHandlerData> oldRegions);
			MethodDefHelper.ReadMethodDefScheme(body, body.Length, out MethodHeader header, out List<Instruction> injected, out List<ExceptionHandlerData> regions);

			// Walk the new code: a probe (the point's ID, the address, the indirect call) stands before an old instruction.
			var probes = new Dictionary<int, List<int>>();
			var starts = new Dictionary<int, int>();
			var moved = new Dictionary<int, Instruction>();
			int j = 0;
			for (int i = 0; i < injected.Count; i++)
			{
				int start = injected[i].Offset;
				var ids = new List<int>();
				while (injected[i].OpCode == OpCodes.Ldc_I4 && injected[i + 1].OpCode == OpCodes.Ldc_I8 && (long)injected[i + 1].Argument == address)
				{
					Assert.Equal(OpCodes.Calli, injected[i + 2].OpCode);
					ids.Add((int)injected[i].Argument);
					i += 3;
				}
				Assert.Equal(old[j].OpCode.Size, injected[i].OpCode.Size);
				probes[old[j].Offset] = ids;
				starts[old[j].Offset] = start;
				moved[old[j].Offset] = injected[i];
				j++;
			}
			Assert.Equal(old.Count, j);
			starts[oldHeader.MethodSize] = header.MethodSize;

			// One probe for each point, at its offset.
			Assert.Equal(method.Sequences.OrderBy(p => p.ID).Select(p => p.ID + "@" + p.Offset),
				probes.SelectMany(p => p.Value.Select(id => id + "@" + p.Key)).OrderBy(s => int.Parse(s.Split('@')[0])));
			// Each branch leads to where its old target now starts (its probe first); those that no longer reach in a
			// byte take their long form.
			foreach (Instruction branch in old.Where(i => i.OpCode.OperandType == OperandType.ShortInlineBrTarget || i.OpCode.OperandType == OperandType.InlineBrTarget))
				Assert.Equal(starts[Target(branch)], Target(moved[branch.Offset]));
			Assert.Contains(old, i => i.OpCode == OpCodes.Br_S && moved[i.Offset].OpCode == OpCodes.Br);
			// The clause covers the same instructions; the header tells the new code size and the probe's stack.
			ExceptionHandlerData clause = Assert.Single(regions), oldClause = oldRegions.Single();
			Assert.Equal(starts[(int)oldClause.TryOffset], (int)clause.TryOffset);
			Assert.Equal(starts[(int)(oldClause.TryOffset + oldClause.TryLength)], (int)(clause.TryOffset + clause.TryLength));
			Assert.Equal(starts[(int)oldClause.HandlerOffset], (int)clause.HandlerOffset);
			Assert.Equal(starts[(int)(oldClause.HandlerOffset + oldClause.HandlerLength)], (int)(clause.HandlerOffset + clause.HandlerLength));
			Assert.Equal(oldClause.ExceptionClassTokenOrFilterOffset, clause.ExceptionClassTokenOrFilterOffset);
			Assert.Equal(injected.Sum(i => i.InstructionSize), header.MethodSize);
			Assert.Equal(BitConverter.ToUInt16(oldHeader.Data, 2) + 2, BitConverter.ToUInt16(header.Data, 2));
		}

		[Fact]
		public void ACoverageRunWithTheStandInProfilerEndsWithNoCoverage()
		{
			CodeRush.SetupServiceManager(new ServiceManager());
			CodeRush.AddState(CodeRushState.Initialized, CodeRushStateCause.Host);
			var plugIn = new ContinuousTestingPlugIn();
			plugIn.InitializePlugIn();
			try
			{
				CodeCoverageWindowEngine engine = CodeCoverageWindowEngine.Instance;
				// The profiler's logs go to %TEMP%\ProfilerLogs by default.
				Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
				var results = new List<IResult>();
				engine.CTService.ResultReceived += (s, e) => results.Add(e.Result);
				IProfilingEngine profiling = engine.ProfilingEngine;

				// A run with coverage: the session, the communication with the process, the profiler loaded into it.
				profiling.StartSession();
				string id = profiling.CreateCommunicationID("Tests");
				IProfilingCommunication communication = profiling.AddCommunication(id, Environment.Is64BitProcess);
				var ended = new ManualResetEventSlim();
				communication.CommunicationEnded += (s, e) => ended.Set();
				CoverageProfiler profiler = CoverageProfiler.Load(profiling.GetProfilerVariables(id));
				Assert.NotNull(profiler);

				// The process ends: the profiler reports nothing reached.
				Assert.True(profiler.Shutdown());
				Assert.True(ended.Wait(TimeSpan.FromSeconds(10)));
				IResult result = Assert.Single(results);
				Assert.False(result.IsPointVisited(0));
			}
			finally
			{
				plugIn.FinalizePlugIn();
				CodeRush.RemoveState(CodeRushState.Initialized, CodeRushStateCause.Host);
			}
		}
	}
}
