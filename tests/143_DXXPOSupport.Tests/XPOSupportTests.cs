using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DX_XPOSupport;
using Xunit;
using Assert = Xunit.Assert;
using Attribute = DevExpress.CodeRush.StructuralParser.Attribute;

namespace CoreTests {
	public class XPOSupportTests {
		[Fact]
		public void PlugInAnswersTheCoresPersistenceQuestionsUntilFinalized() {
			Core.Start();
			// Attributes are found through the parser's resolver, which 133's plug-in registers.
			ParserServices.RegisterSourceTreeResolver(new SourceTreeResolver());
			XPOSupportPlugIn plugIn = new XPOSupportPlugIn();
			try {
				Class plain = new Class("Customer");
				Assert.False(CodeRush.XPO.IsPersistent(plain));
				// An attribute whose declaration can't be found settles nothing.
				Class marked = new Class("Order");
				AttributeSection section = new AttributeSection();
				section.AddAttribute(new Attribute("Persistent"));
				marked.AddAttributeSection(section);
				Assert.False(CodeRush.XPO.IsPersistent(marked));
			}
			finally {
				plugIn.FinalizePlugIn();
				ParserServices.UnregisterSourceTreeResolver();
			}
		}
	}
}
