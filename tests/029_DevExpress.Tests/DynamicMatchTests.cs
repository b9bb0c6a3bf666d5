using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	/// <summary>
	/// A plug-in's provider of the "Type" lists that a template's "?Type?" wildcard matches.
	/// </summary>
	class TypeListsProbe : DynamicListProviderBase {
		readonly DynamicListCollection _Lists;
		public TypeListsProbe(DynamicListCollection lists) {
			_Lists = lists;
			ProviderName = "Core Lists";
		}
		protected override string ExtensionCategory { get { return DynamicListProviderServices.ExtensionName; } }
		public override bool IsLanguageSupported(string languageID) { return true; }
		public override DynamicListCollection OnGetLists() { return _Lists; }
		public override LanguageDynamicLists OnGetLanguageDynamicLists(string languageID) { return null; }
		public override DynamicListCollection OnGetNamedLists(string name, string languageID) { return name == "Type" ? _Lists : null; }
	}

	/// <summary>
	/// The "Set" string provider that a template's expansion hands each matched value to; it
	/// records what it is given.
	/// </summary>
	class SetProbe : StringProviderBase {
		public readonly List<string> Values = new List<string>();
		public SetProbe() {
			ProviderName = "Set";
		}
		protected override string ExtensionCategory { get { return "String"; } }
		public override bool IsLanguageSupported(string languageID) { return true; }
		public override string StringValue {
			get {
				Values.Add(Parameters.All);
				return string.Empty;
			}
		}
	}

	public class DynamicMatchTests {
		[Fact]
		public void ALiteralSegmentHasNoReplacement() {
			Assert.Empty(new DynamicMatch("new?Type?").ReplaceSequence);
		}

		[Fact]
		public void TheListThatLeavesTheLeastTextGivesTheExpansion() {
			Core.Start();
			DynamicList longer = new DynamicList();
			longer.Add("axa", "AxaType");
			DynamicList shorter = new DynamicList();
			shorter.Add("a", "AType");
			TypeListsProbe lists = new TypeListsProbe(new DynamicListCollection { longer, shorter });
			SetProbe set = new SetProbe();
			foreach (ISupportInitialize extension in new ISupportInitialize[] { lists, set }) {
				extension.BeginInit();
				extension.EndInit();
			}
			try {
				Template template = new Template("?Type?x");
				Assert.True(template.NameMatches("axax"));
				template.PrepareForExpansion();

				Assert.Equal(new[] { "Type,AxaType", "Type.FullName,AxaType" }, set.Values);
			}
			finally {
				lists.Dispose();
				set.Dispose();
			}
		}
	}
}
