using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace DevExpress.CodeRush.Extensions.Tests {
	public class SelectionInversionTests {
		[Fact]
		public void AHandlerInvertsTheLinesAndRevertRestoresThem() {
			var extension = new SelectionInversionExtension();
			extension.InvertSelection += (sender, e) => {
				for (int i = 0; i < e.Result.Count; i++)
					if (e.Result[i].Line.StartsWith("a = ")) {
						e.Result[i].Line = e.Result[i].Line.Replace("a = b", "b = a");
						e.Result[i].Handled = true;
					}
			};
			var args = new SelectionInversionEventArgs(new[] { "a = b;", "c();" });
			extension.OnInvertSelectionEvent(args);
			Assert.Equal("b = a;", args.Result[0].Line);
			Assert.Equal(1, args.Result.HandledCount);
			args.Revert();
			Assert.Equal("a = b;", args.Result[0].Line);
			Assert.Equal(0, args.Result.HandledCount);
		}

		[Fact]
		public void ACloneIsTriedWithoutChangingTheOriginal() {
			var results = new SelectionInversionEventArgs(new[] { "x" }).Result;
			var clone = results.Clone();
			clone[0].Line = "y";
			clone[0].Handled = true;
			Assert.Equal("x", results[0].Line);
			Assert.Equal(0, results.HandledCount);
			Assert.Equal(1, clone.HandledCount);
		}
	}

	public class IntellassistTests {
		[Fact]
		public void SuggestionsAreSortedAndTheLastAcceptedMovesToTop() {
			var args = new GetIntellassistSuggestionsEventArgs();
			var list = args.StandardPriorityList;
			list.Add(new IntellassistSuggestion("Delta"));
			list.Add(new IntellassistSuggestion("alpha"));
			list.Add(new IntellassistSuggestion("Be"));
			list.Add(new IntellassistSuggestion("Alphabet"));
			list.Sort(IntellassistOrder.Alpha, "Al");
			// What continues the typed text in its case comes first.
			Assert.Equal(new[] { "Alphabet", "alpha", "Be", "Delta" }, Texts(list));
			list.Sort(IntellassistOrder.Length, "");
			Assert.Equal(new[] { "Be", "alpha", "Delta", "Alphabet" }, Texts(list));
			list.MoveToTop(new IntellassistSuggestion("Delta"));
			Assert.Equal(new[] { "Delta", "Be", "alpha", "Alphabet" }, Texts(list));
			Assert.Equal(2, list.IndexOf("alpha"));
			Assert.Equal(-1, list.IndexOf("Alpha"));
			args.ClearValues();
			Assert.Equal(0, list.Count);
		}

		static string[] Texts(IntellassistSuggestionCollection list) {
			var texts = new string[list.Count];
			for (int i = 0; i < list.Count; i++)
				texts[i] = list[i].Text;
			return texts;
		}
	}

	public class CodeMetricProviderTests {
		[Fact]
		public void TheDefaultComparerPutsHigherValuesFirst() {
			var provider = new CodeMetricProvider();
			provider.GetMetricValue += (sender, e) => e.Value = e.LanguageElement.Name.Length;
			IComparer comparer = ((ICodeMetricProvider)provider).Comparer;
			var longer = new Method("LongerName");
			var shorter = new Method("Short");
			Assert.Equal(-1, comparer.Compare(longer, shorter));
			Assert.Equal(1, comparer.Compare(shorter, longer));
			Assert.Equal(-1, comparer.Compare(null, shorter));
			Assert.Throws<ArgumentException>(() => comparer.Compare("text", shorter));
		}
	}
}
