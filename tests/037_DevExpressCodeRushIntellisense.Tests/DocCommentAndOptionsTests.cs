using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DevExpress.CodeRush.IntelliRush;
using DevExpress.CodeRush.Intellisense.SmartTag.Options;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.IntelliRush.Options;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.Utilities;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.Intellisense.Tests {
	public class DocCommentAndOptionsTests {
		static IEnumerable<SymbolDisplayPart> Parts(XmlDocVisitor visitor) {
			MethodInfo getResult = typeof(XmlDocVisitor).GetMethod("GetResult", BindingFlags.Instance | BindingFlags.NonPublic);
			return (IEnumerable<SymbolDisplayPart>)getResult.Invoke(visitor, null);
		}

		[Fact]
		public void ADocumentationCommentBecomesWordsSpacesAndItsCrefsTypeName() {
			var visitor = new XmlDocVisitor();
			visitor.Visit(XElement.Parse("<summary>Returns  the\n   <see cref=\"T:System.String\"/> value .</summary>"));
			SymbolDisplayPart[] parts = Parts(visitor).ToArray();

			Assert.Equal("Returns the String value.", string.Concat(parts.Select(p => p.ToString())));
			Assert.Equal(new[] { SymbolDisplayPartKind.Text, SymbolDisplayPartKind.Space, SymbolDisplayPartKind.Text, SymbolDisplayPartKind.Space,
				SymbolDisplayPartKind.ClassName, SymbolDisplayPartKind.Space, SymbolDisplayPartKind.Text, SymbolDisplayPartKind.Text },
				parts.Select(p => p.Kind).ToArray());
		}

		static IContentType ContentType(string typeName, string displayName) {
			var contentType = new Mock<IContentType>();
			contentType.SetupGet(c => c.TypeName).Returns(typeName);
			contentType.SetupGet(c => c.DisplayName).Returns(displayName);
			return contentType.Object;
		}

		[Fact]
		public void TheDisabledLanguagesListHoldsTheKnownContentTypesByTypeNameWithTheirStoredState() {
			IContentType unknown = ContentType("UNKNOWN", "Unknown");
			var registry = new Mock<IContentTypeRegistryService>();
			registry.SetupGet(r => r.UnknownContentType).Returns(unknown);
			registry.SetupGet(r => r.ContentTypes).Returns(new[] { ContentType("CSharp", "C#"), unknown, ContentType("text", "Plain Text"), ContentType("Basic", "Visual Basic") });
			var model = new DisabledLanguagesViewModel();
			model.Init(new[] { "Basic" }, registry.Object);

			Assert.Equal(new[] { "Visual Basic:True", "C#:False" }, model.Items.Select(i => i.DisplayName + ":" + i.IsDisabled).ToArray());
			Assert.DoesNotContain(model.Items, i => i.HasChanges);
			model.Items.Last().IsDisabled = true;
			Assert.True(model.Items.Last().HasChanges);
		}

		[Fact]
		public void TheSmartTagOptionsContainerFollowsOptionsSavedElsewhere() {
			string folder = Path.Combine(Path.GetTempPath(), "smarttag-" + Guid.NewGuid().ToString("N"));
			try {
				var storage = new OptionsStorageService(folder);
				var container = new DefaultOptionsContainer { OptionsService = storage };
				Assert.Equal(3000, container.Options.TapDelay);

				// The options page saves its own copy; the smart tag's container takes it up.
				SmartTagOptions edited = storage.GetOptions<SmartTagOptions>("Neutral");
				edited.TapDelay = 500;
				storage.SaveOptions(edited, "Neutral");
				Assert.Equal(500, container.Options.TapDelay);

				container.Options.UserDefinedWidth = 320;
				container.SaveOptions();
				Assert.Equal(320, new OptionsStorageService(folder).GetOptions<SmartTagOptions>("Neutral").UserDefinedWidth);
			}
			finally {
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}
	}
}
