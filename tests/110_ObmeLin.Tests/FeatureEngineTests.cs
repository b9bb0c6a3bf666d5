using DevExpress.CodeRush.Core;
using ObmeLin;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class FeatureEngineTests {
		[Fact]
		public void FeatureRunsUntilDisabledAndItsUsesAreCountedAndKept() {
			Core.Start();
			// The engine shows no "What happened?" hint here.
			using (DecoupledStorage storage = OptFeatureEngine.Storage)
				storage.WriteBoolean("General", "ShowWindow", false);
			// The designer's EndInit initializes the plug-in, which registers it as the core's feature engine.
			FeatureEnginePlugIn plugIn = new FeatureEnginePlugIn();
			try {
				EventNexus.OnZenmeRixLoaded(new ZenmeRixLoadedEventArgs());
				StandardFeature feature = new StandardFeature("Smart Widening", "Widens the selection.", @"Editor\Selections");
				// Asked for the first time, a feature runs (the default mode allows it) and is registered.
				Assert.True(CodeRush.Feature.CanExecuteFeature(feature));
				Assert.True(CodeRush.Feature.CanExecuteFeature(feature));
				Assert.Equal(2, CodeRush.Feature.GetRequestCount("Smart Widening", "Other features"));
				Assert.Equal(0, CodeRush.Feature.GetRequestCount("Smart Widening", "Templates"));

				CodeRush.Feature.Disable("Smart Widening");
				Assert.False(CodeRush.Feature.CanExecuteFeature(feature));
				Assert.Equal(2, CodeRush.Feature.GetRequestCount("Smart Widening", "Other features"));

				// The state and count are stored: a new load of the table reads them back.
				EventNexus.OnZenmeRixLoaded(new ZenmeRixLoadedEventArgs());
				Assert.Equal(FeatureState.Disabled, CodeRush.Feature.GetFeatureState("Smart Widening"));
				Assert.Equal(2, FeatureEnginePlugIn.FeatureSettings["Smart Widening"].QueryCount);
				Assert.Equal(FeatureState.Missing, CodeRush.Feature.GetFeatureState("Never Asked"));
			}
			finally {
				plugIn.FinalizePlugIn();
			}
		}
	}
}
