using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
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
