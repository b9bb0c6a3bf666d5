using System.Collections;
using System.Drawing;
using System.Reflection;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class ViewOutlineTests
	{
		// The document bar's view outline (the issue painters' GapViewOutline), painted for a document open in the editor
		// through the core's active document and view: the band of the visible lines is tinted from the top of the bar to the
		// row its bottom line scales to (10 lines and a view of 50: 59 scrollable lines on a 61-pixel bar, one row a line),
		// and the bar below it is left as it was.
		[Fact]
		public void ViewOutline_TintsTheBandOfTheVisibleLines() {
			const string code = "class Bar {\n\n\n\n\n\n\n\n}\n";
			StartEditor();
			CR_DebuggerVisualizer.Tests.FontStorage.Serve();
			try {
				RefactoringTests.Editor.Open("Bar.cs", code);
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				TextView view = CodeRush.TextViews.Active;
				Assert.Equal(10, document.LineCount);
				using (Bitmap bar = new Bitmap(12, 61)) {
					using (Graphics graphics = Graphics.FromImage(bar)) {
						graphics.Clear(Color.White);
						GdiDocumentPainter.PaintViewOutline(graphics, document, view, new Rectangle(0, 0, 12, 61));
					}
					// the view's band: (192, 221, 252) at alpha 170 over white
					Color band = bar.GetPixel(6, 20);
					Assert.InRange(band.R, 205, 220);
					Assert.InRange(band.B, 250, 255);
					Assert.NotEqual(Color.White.ToArgb(), bar.GetPixel(6, 50).ToArgb());
					// below the band's bottom line (row 51) the bar is untouched, but for its left edge and bottom line
					Assert.Equal(Color.White.ToArgb(), bar.GetPixel(6, 55).ToArgb());
				}
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}

		/// <summary>
		/// 095's editor starts the core once for the test process; the tests here stop the core when they end, so a later
		/// test starts the editor again, with the running documents' event sinks of the new core only.
		/// </summary>
		internal static void StartEditor() {
			const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
			FieldInfo started = typeof(RefactoringTests.Editor).GetField("_Started", statics);
			if ((bool)started.GetValue(null) && !CodeRush.Initialized) {
				((IList)typeof(RefactoringTests.Editor).GetField("_DocumentTableSinks", statics).GetValue(null)).Clear();
				started.SetValue(null, false);
			}
			RefactoringTests.Editor.Start(() => new RallaTo.CSharpLanguage());
		}
	}
}
