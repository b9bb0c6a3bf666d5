using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using UnitTestPlugIns.Tests;
using Xunit;
using Assert = Xunit.Assert;

namespace CR_UnitTestRunner.Tests
{
	public partial class TestRunnerWindowTests
	{
		/// <summary>
		/// The plug-in's set-up, as the loader creates it (its designer's end of initialization runs
		/// it): the service registers as the core's unit-test engine and puts the core's 16x16 icons,
		/// which it takes by index, on its tile menu's commands.
		/// </summary>
		[Fact]
		public void SetUp_RegistersTheEngine_AndTakesItsIconsFromTheCoresIconSet()
		{
			Assert.Equal(516, SharedImages.Images16x16.Images.Count);
			using (ParsedProject project = new ParsedProject(Code, "nunit.framework, Version=2.6.4.0, Culture=neutral"))
			{
				// the core's event hub and the loader the plug-ins register with, as at the start
				EventNexus.Start(IdeDouble<EnvDTE.DTE>.Make());
				CodeRush.RegisterLoaderEngine(new DevExpress.ZenmeRix.Loader.LoaderEngine(new Feedback(IDEState.Loading)));
				UnitTestService service = null;
				try
				{
					service = new UnitTestService();
					Assert.Same(service, UnitTestService.Instance);
					ContextMenuStrip menu = (ContextMenuStrip)typeof(UnitTestService).GetField("ctxTileMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
					Image[] icons = menu.Items.OfType<ToolStripMenuItem>().Select(item => item.Image).Where(image => image != null).ToArray();
					Assert.Equal(5, icons.Length);
					Assert.All(icons, icon => Assert.Equal(new Size(16, 16), icon.Size));
				}
				finally
				{
					if (service != null)
						service.FinalizePlugIn();
					CodeRush.UnregisterLoaderEngine();
					EventNexus.Stop();
				}
			}
		}
	}
}
