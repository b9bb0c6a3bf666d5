using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using DevExpress.CodeRush.Engine;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.Parameters;
using Xunit;
using Action = DevExpress.CodeRush.Engine.Action;

namespace DevExpress.CodeRush.Engine.Tests {
	[Export(typeof(ICodeRushPackage))]
	public class TestPackage : ICodeRushPackage {
		public static readonly Guid PackageGuid = new Guid("5D1E4C7B-2B1A-4E62-9B0C-6C1E8F0D2A11");
		public Guid GetPackageGuid() { return PackageGuid; }
		public Guid GetCommandGroupGuid() { return Guid.Empty; }
	}

	/// <summary>An exported action: available only for a known block, it records what it ran with.</summary>
	[ExportAction]
	public class EmbedBlockAction : ActionBase {
		public static readonly List<string> Runs = new List<string>();
		public EmbedBlockAction() {
			Parameters.DefineParameter("BlockName", "The block to embed.", "Region", false);
		}
		public override string ActionName { get { return "TestEmbedBlock"; } }
		public override bool GetAvailability(string parameters) {
			return parameters == "Region" || parameters == "Try";
		}
		protected override void ExecuteAction(ActionExecuteInfo info) {
			Runs.Add(Parameters.GetString("BlockName"));
			info.Handled = true;
		}
	}

	/// <summary>A plug-in made as its designer makes one: an action component with a parameter and handlers.</summary>
	public class SelectionPlugIn : StandardPlugIn {
		public static readonly List<string> Runs = new List<string>();
		public static bool Initialized;
		IContainer components = new Container();
		Action acSelect;

		public SelectionPlugIn() {
			Parameter parameter = new Parameter(new StringParameterType());
			acSelect = new Action(components);
			((ISupportInitialize)acSelect).BeginInit();
			acSelect.ActionName = "TestSelectBlock";
			parameter.Name = "BlockName";
			parameter.DefaultValue = "";
			acSelect.Parameters.Add(parameter);
			acSelect.Execute += ea => {
				Runs.Add(ea.Action.Parameters["BlockName"].ValueAsStr);
				ea.Handled = true;
			};
			acSelect.CheckAvailability += ea => ea.Available = ea.Parameters["BlockName"].ValueAsStr != "None";
			((ISupportInitialize)acSelect).EndInit();
		}
		public override void InitializePlugIn() {
			Initialized = true;
		}
		public override void FinalizePlugIn() {
			Initialized = false;
		}
	}

	public class EngineTests {
		[Fact]
		public void ActionsOfATestAssemblyAreFoundAskedAndRunWithTheirParameters() {
			// The Foundation's services by type: its options pages are WPF controls, which Mono can't load.
			var catalog = new AggregateCatalog(
				new TypeCatalog(typeof(DefaultActionServices)),
				new AssemblyCatalog(typeof(CodeRushEngine).Assembly),
				new AssemblyCatalog(typeof(EngineTests).Assembly));
			using (var container = new CompositionContainer(catalog)) {
				ICodeRushEngine engine = container.GetExportedValue<ICodeRushEngine>();
				engine.Start(container.GetExportedValue<ICodeRushPackage>());
				try {
					Assert.Same(engine, CodeRush.Engine);
					Assert.Equal(TestPackage.PackageGuid, engine.GetPackageGuid());
					Assert.True(SelectionPlugIn.Initialized);

					IExecutableAction embed = CodeRush.Actions.Get("testembedblock");
					Assert.IsType<EmbedBlockAction>(embed);
					Assert.True(embed.GetAvailability("Try"));
					Assert.False(embed.GetAvailability("Class"));
					var info = new ActionExecuteInfo { Parameters = "Try" };
					embed.DoExecute(info);
					Assert.True(info.Handled);
					embed.DoExecute(new ActionExecuteInfo());
					Assert.Equal(new[] { "Try", "Region" }, EmbedBlockAction.Runs);

					IExecutableAction select = CodeRush.Actions.Get("TestSelectBlock");
					Assert.NotNull(select);
					Assert.False(select.GetAvailability("None"));
					Assert.True(select.GetAvailability("\"Block, inner\""));
					info = new ActionExecuteInfo { Parameters = "\"Block, inner\"" };
					select.DoExecute(info);
					Assert.True(info.Handled);
					Assert.Equal(new[] { "Block, inner" }, SelectionPlugIn.Runs);

					// A request for help reaches no Execute handler.
					select.DoExecute(new ActionExecuteInfo { Option = ActionPromptOption.Help, Parameters = "Other" });
					Assert.Single(SelectionPlugIn.Runs);
				}
				finally {
					engine.Stop();
				}
				Assert.Null(CodeRush.Engine);
				Assert.Null(CodeRush.Actions);
				Assert.False(SelectionPlugIn.Initialized);
			}
		}
	}
}
