using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CR_FlowBreak;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.Reflection;
using CR_MemberIcons;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class MemberIconsAndFlowBreakTests
	{
		// Member icons, made as the loader makes it: as the core decorates the members of the open C# file, the plug-in puts
		// an icon tile at each member's start, standing for the member, whose image is the member kind's frame of the
		// source model strip (a class's, a method's); a local and the second field of a declaration list get none.
		[Fact]
		public void MemberIcons_PutsAnIconAtAMembersStart() {
			const string code = "namespace N\n{\n    public class C\n    {\n        int a, b;\n        private void M()\n        {\n            int local = 1;\n        }\n    }\n}\n";
			ViewOutlineTests.StartEditor();
			try {
				RefactoringTests.Editor.Open("Icons.cs", code);
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				SourceFile file = CodeRush.Source.ActiveSourceFile;
				Class type = file.AllTypes.OfType<Class>().Single();
				Method method = type.Nodes.OfType<Method>().Single();
				Variable[] fields = type.Nodes.OfType<Variable>().ToArray();
				Variable local = method.Nodes.OfType<Variable>().Single();
				// (its initialization, as the loader's, ends its construction)
				using (MemberIconsPlugIn plugIn = new MemberIconsPlugIn()) {
					try {
						Assert.True(MemberIconsPlugIn.GetSettings().Enabled);
						TextDocumentTile classIcon = Decorate(document, type);
						Assert.NotNull(classIcon);
						Assert.Equal(3, classIcon.Start.Row);
						Assert.Equal(5, classIcon.Start.Column);
						Assert.Same(plugIn, classIcon.Master);
						MemberIconRect classRect = Assert.IsType<MemberIconRect>(classIcon.Object);
						Assert.Same(type, classRect.Element);
						Assert.Equal(5, classRect.GetIconIndex());

						TextDocumentTile methodIcon = Decorate(document, method);
						Assert.Equal(6, methodIcon.Start.Row);
						Assert.Equal(9, methodIcon.Start.Column);
						Assert.Equal(29, ((MemberIconRect)methodIcon.Object).GetIconIndex());

						Assert.Equal(2, fields.Length);
						Assert.Equal(19, ((MemberIconRect)Decorate(document, fields[0]).Object).GetIconIndex());
						Assert.Null(Decorate(document, fields[1]));
						Assert.Null(Decorate(document, local));
					}
					finally {
						plugIn.FinalizePlugIn();
					}
				}
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}

		// The flow break page's preview: a change of the arrow speed (after the page's delay) flies an arrow over the
		// preview panel from one edge to the other, for as long as its distance takes at that speed, then stops.
		[Fact]
		public void FlowBreakPage_FliesThePreviewArrowAtItsSpeed() {
			ViewOutlineTests.StartEditor();
			// (the page colours its preview as the editor's background)
			CR_DebuggerVisualizer.Tests.FontStorage.Serve();
			try {
				if (!CodeRush.Options.IsRegistered(typeof(OptFlowBreak)))
					CodeRush.Options.Register(typeof(OptFlowBreak));
				using (DecoupledStorage storage = OptFlowBreak.Storage)
					storage.Clear();
				using (Form form = new Form())
				using (OptFlowBreak page = new OptFlowBreak()) {
					form.ClientSize = new System.Drawing.Size(600, 500);
					page.Dock = DockStyle.Fill;
					form.Controls.Add(page);
					form.Show();
					page.OnPreparePage(string.Empty);
					GdiAnimatedArrow arrow = Field<GdiAnimatedArrow>(page, "arrow");
					Control panel = Field<Control>(page, "pnlPreview");
					int stops = 0;
					Exception fault = null;
					ThreadExceptionEventHandler faults = (sender, e) => fault = e.Exception;
					Application.ThreadException += faults;
					arrow.Stopping += frame => stops++;
					Field<TrackBarControl>(page, "trkArrowSpeed").Value = 800;

					Stopwatch clock = Stopwatch.StartNew();
					while (!arrow.IsActive && clock.ElapsedMilliseconds < 5000)
						Application.DoEvents();
					Assert.True(arrow.IsActive);
					Assert.Equal(800, arrow.PixelsPerSecond);
					// (edge to edge of the 499x89 panel: at least its height, at most its diagonal)
					double diagonal = Math.Sqrt(panel.Width * panel.Width + panel.Height * panel.Height);
					Assert.InRange(arrow.Duration, (int)(panel.Height * 1000 / 800.0) - 1, (int)(diagonal * 1000 / 800.0) + 1);
					clock.Restart();
					while (arrow.IsActive && clock.ElapsedMilliseconds < 5000)
						Application.DoEvents();
					Assert.False(arrow.IsActive);
					Application.ThreadException -= faults;
					Assert.Null(fault);
					Assert.Equal(1, stops);
					Assert.InRange(clock.ElapsedMilliseconds, arrow.Duration / 2, arrow.Duration + 2000);
				}
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}

		static T Field<T>(object owner, string name) {
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		static TextDocumentTile Decorate(TextDocument document, LanguageElement element) {
			DecorateLanguageElementEventArgs args = new DecorateLanguageElementEventArgs(document, null, null, element);
			typeof(EventNexus).GetMethod("OnDecorateLanguageElement", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, args });
			AdornmentList added = args.Adornments[ZenmeRixAdornmentLayers.Editor];
			return added == null ? null : (TextDocumentTile)added.SingleOrDefault();
		}
	}
}
