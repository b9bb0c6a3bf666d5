using System;
using DevExpress.CodeRush.Core;
using DX_TextFieldEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class TextFieldEngineTests {
		[Fact]
		public void PlugInBecomesTheCoresTextFieldEngineUntilFinalized() {
			Core.Start();
			// A plug-in initializes itself once its designer components are set up, as the loader makes it.
			TextFieldEnginePlugIn plugIn = new TextFieldEnginePlugIn();
			try {
				// The core hands its text fields to the plug-in: the loader learns the service is served, and no other engine can take it.
				Assert.Contains("RegisterDemandableItem:Service", Core.Loader.Calls);
				Assert.Throws<InvalidOperationException>(() => CodeRush.Interfaces.RegisterTextFieldEngine(plugIn));
			}
			finally {
				plugIn.FinalizePlugIn();
			}
			CodeRush.Interfaces.RegisterTextFieldEngine(plugIn);
			CodeRush.Interfaces.UnregisterTextFieldEngine();
		}
	}
}
