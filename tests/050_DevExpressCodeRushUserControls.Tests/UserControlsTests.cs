using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.StandAlone;
using Xunit;
using PlatformColor = DevExpress.ZenmeRix.Platform.Drawing.Color;

namespace UserControls.Tests {
	public class HueSatLightTests {
		[Fact]
		public void RaisingLightnessOfRedGivesPink() {
			HueSatLight light = new HueSatLight(PlatformColor.FromArgb(255, 0, 0));
			Assert.Equal(0, light.Hue, 6);
			Assert.Equal(1, light.Saturation, 6);
			Assert.Equal(0.5, light.Lightness, 6);
			light.Lightness = 0.75;
			PlatformColor pink = light.AsRGB;
			Assert.Equal(new[] { 255, 255, 128, 128 }, new int[] { pink.A, pink.R, pink.G, pink.B });
			Assert.True(light.IsLight);
		}

		[Fact]
		public void ColourSurvivesTheRoundTripAndLightnessIsClamped() {
			HueSatLight light = new HueSatLight(PlatformColor.FromArgb(200, 30, 144, 255));
			PlatformColor back = light.AsRGB;
			Assert.Equal(new[] { 200, 30, 144, 255 }, new int[] { back.A, back.R, back.G, back.B });
			light.Lightness = 1.7;
			Assert.Equal(1, light.Lightness);
			Assert.Equal(255, light.AsRGB.G);
			Assert.False(new HueSatLight(PlatformColor.FromArgb(20, 20, 60)).IsLight);
		}
	}

	public class TextViewerTests {
		static string Lines(int count) {
			string[] lines = new string[count];
			for (int i = 0; i < count; i++)
				lines[i] = "line " + (i + 1);
			return string.Join("\r\n", lines);
		}

		[Fact]
		public void TopLineStopsWhereTheLastLineIsShown() {
			using (TextViewer viewer = new TextViewer()) {
				viewer.ScrollBars = ScrollBars.None;
				viewer.Size = new Size(300, viewer.LineHeight * 10);
				viewer.Text = Lines(30);
				Assert.Equal(30, viewer.LineCount);
				Assert.Equal(10, viewer.VisibleLineCount);
				viewer.TopLine = 100;
				Assert.Equal(20, viewer.TopLine);
				viewer.TopLine = -3;
				Assert.Equal(0, viewer.TopLine);
				viewer.LeftPixel = 50;
				Assert.Equal(0, viewer.LeftPixel);
			}
		}

		[Fact]
		public void IdealSizeHoldsEveryLine() {
			using (TextViewer viewer = new TextViewer()) {
				viewer.Text = "a\nlonger line\rb";
				Assert.Equal(new[] { "a", "longer line", "b" }, viewer.Lines);
				Size ideal = viewer.GetIdealSize();
				Assert.Equal(3 * viewer.LineHeight, ideal.Height);
				viewer.ScrollBars = ScrollBars.Both;
				viewer.Size = ideal;
				Assert.Equal(3, viewer.VisibleLineCount);
				Assert.Equal(0, viewer.MaxLeftPixel);
			}
		}
	}

	public class CodeViewTests {
		[Fact]
		public void ShowingCodeScrollsItsEmphasisIntoView() {
			using (CodeView view = new CodeView()) {
				view.ScrollBars = ScrollBars.None;
				view.TextChangeEffect = TextChangeEffect.None;
				view.Size = new Size(400, view.LineHeight * 10);
				string[] lines = new string[40];
				for (int i = 0; i < lines.Length; i++)
					lines[i] = "int field" + i + ";";
				// The code starts at line 101 of its file; the emphasis covers its lines 131 and 132.
				view.ShowCode(new SourcePoint(101, 1), string.Join("\r\n", lines), "CSharp", new SourceRange(131, 1, 132, 5));
				view.MakeSureEmphasisIsVisible();
				Assert.Equal(new SourceRange(131, 1, 132, 5), view.EmphasisRange);
				int firstShown = view.TopLine, lastShown = view.TopLine + view.VisibleLineCount - 1;
				Assert.InRange(30, firstShown, lastShown);
				Assert.InRange(31, firstShown, lastShown);
			}
		}

		class EmphasisView : CodeView {
			public CodeEmphasis EmphasisAt(int column) {
				using (Bitmap bitmap = new Bitmap(1, 1))
				using (Graphics graphics = Graphics.FromImage(bitmap))
					return GetEmphasis(new EmphasisCallbackArgs(CodeEmphasis.Normal) { Graphics = graphics, StartColumn = column });
			}
		}

		[Fact]
		public void ATokenInAnyOfTheEmphasisRangesIsEmphasised() {
			using (EmphasisView view = new EmphasisView()) {
				view.TextChangeEffect = TextChangeEffect.None;
				view.ShowCode(new SourcePoint(1, 1), "int a; int b; int c;", "CSharp", new SourceRange(1, 1, 1, 7), new SourceRange(1, 15, 1, 21));
				Assert.Equal(CodeEmphasis.IncreaseEmphasis, view.EmphasisAt(1));
				Assert.Equal(CodeEmphasis.DecreaseEmphasis, view.EmphasisAt(8));
				Assert.Equal(CodeEmphasis.IncreaseEmphasis, view.EmphasisAt(15));
			}
		}
	}

	public class ColorSwatchTests {
		[Fact]
		public void EscapeInTheGridPutsBackTheColorItOpenedWith() {
			using (ColorSwatch swatch = new ColorSwatch()) {
				swatch.Color = Color.Red;
				swatch.ShowColorGrid();
				Assert.True(swatch.IsPopupOpen);
				CodeRushPopupContainer popup = (CodeRushPopupContainer)swatch.Properties.PopupControl;
				popup.Controls.OfType<ColorGridPicker>().Single().SetSelectedColor(Color.Blue);
				Assert.Equal(Color.Blue, swatch.Color);
				popup.OnEscapePressed();
				Assert.False(swatch.IsPopupOpen);
				Assert.Equal(Color.Red, swatch.Color);
			}
		}
	}

	public class CodeViewTokenTests {
		class LineTokensView : CodeView {
			public TokenCollection LineTokens(int lineIndex) { return _TokensByLine[lineIndex] as TokenCollection; }
		}

		[Fact]
		public void AMultiLineCommentIsColouredOnEachOfItsLines() {
			ParserServices.RegisterLanguageService(new TestLanguageService(LanguageID.CSharp, default, null));
			try {
				using (LineTokensView view = new LineTokensView()) {
					view.TextChangeEffect = TextChangeEffect.None;
					view.ShowCode("int a; /* one\r\n   two */ int b;", "CSharp");
					Token first = view.LineTokens(0)[view.LineTokens(0).Count - 1];
					Token second = view.LineTokens(1)[0];
					Assert.Equal(new[] { 1, 8, 1, 14 }, new[] { first.Line, first.Column, first.EndLine, first.EndColumn });
					Assert.Equal(new[] { 2, 4, 2, 10 }, new[] { second.Line, second.Column, second.EndLine, second.EndColumn });
					Assert.Equal(SyntaxPainter.STR_Comment, SyntaxPainter.GetTokenCategory(second, "CSharp"));
					Assert.Equal(Color.Green.ToArgb(), SyntaxPainter.GetTextPalette(second, "CSharp").TextBrush.Color.ToArgb());
					Assert.Equal(4, view.LineTokens(1).Count);
				}
			}
			finally {
				ParserServices.UnregisterLanguageService();
			}
		}
	}

	public class SyntaxPainterTests {
		[Fact]
		public void CategoriesTakeTheDefaultColoursOutsideTheHost() {
			TextPalette keyword = SyntaxPainter.GetTextPalette(SyntaxPainter.STR_Keyword);
			Assert.Equal(Color.Blue.ToArgb(), keyword.TextBrush.Color.ToArgb());
			Assert.False(keyword.UsesBackgroundColor);
			Assert.Equal(Color.White.ToArgb(), TextPalette.DefaultBackBrush.Color.ToArgb());
			TextPalette script = SyntaxPainter.GetTextPalette(SyntaxPainter.STR_HTMLServerSideScript);
			Assert.True(script.UsesBackgroundColor);
			TextPalette unknown = SyntaxPainter.GetTextPalette("No such category");
			Assert.Equal(Color.Black.ToArgb(), unknown.TextBrush.Color.ToArgb());
		}
	}
}
