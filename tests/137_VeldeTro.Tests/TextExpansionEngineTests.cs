using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using VeldeTro;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class TextExpansionEngineTests {
		[Fact]
		public void PlugInBecomesTheCoresExpansionEngineUntilFinalized() {
			Core.Start();
			TextExpansionEnginePlugin plugIn = new TextExpansionEnginePlugin();
			try {
				// The core's expansions reach the plug-in: nested expansions run until the outermost ends.
				CodeRush.TextExpansions.BeginExpansion();
				CodeRush.TextExpansions.BeginExpansion();
				Assert.True(plugIn.IsExpanding);
				CodeRush.TextExpansions.EndExpansion();
				Assert.True(CodeRush.TextExpansions.IsExpanding);
				CodeRush.TextExpansions.EndExpansion();
				Assert.False(CodeRush.TextExpansions.IsExpanding);
				// Each point pairs with one expansion; a document with no view gets no ranges.
				Assert.Throws<InvalidOperationException>(() => plugIn.Insert(null, new[] { new SourcePoint(1, 1) }, new[] { "a", "b" }, false, false));
				Assert.Throws<ArgumentException>(() => plugIn.Insert(null, new SourcePoint[0], new string[0], false, false));
				Assert.Empty(plugIn.Insert(null, new[] { new SourcePoint(1, 1) }, new[] { "a" }, false, false));
				Assert.False(plugIn.IsExpanding);
			}
			finally {
				plugIn.FinalizePlugIn();
			}
		}

		[Fact]
		public void ClearingTextFieldsWithNoActiveDocumentDoesNothing() {
			Core.Start();
			TextExpansionEnginePlugin plugIn = new TextExpansionEnginePlugin();
			try {
				Assert.Null(CodeRush.Documents.ActiveTextDocument);
				plugIn.ClearTextFieldsInActiveDocument();
			}
			finally {
				plugIn.FinalizePlugIn();
			}
		}

		[Fact]
		public void TextCommandParametersKeepNestedCommandsWhole() {
			Core.Start();
			Assert.Equal(new[] { "a", "«Paste(x,y)»", "b" }, CodeRush.StrUtil.ParseCSV("a, «Paste(x,y)» ,b", true));
			Assert.Equal(new[] { "«Paste(x", "y)»" }, CodeRush.StrUtil.ParseCSV("«Paste(x,y)»"));
		}
	}
}
