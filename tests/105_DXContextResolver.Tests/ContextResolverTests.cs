using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DX_ContextResolver;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class ContextResolverTests {
		[Fact]
		public void StoredAnswersResolveContextsNoProviderKnows() {
			Core.Start();
			using (DecoupledStorage storage = OptUnavailableContext.Storage) {
				storage.WriteInt32("General", "Count", 2);
				storage.WriteString("Defaults", "Name0", "Editor\\Stored Yes");
				storage.WriteString("Defaults", "Params0", "");
				storage.WriteEnum("Defaults", "Value0", ContextResult.Available);
				// No stored value reads as unavailable.
				storage.WriteString("Defaults", "Name1", "Editor\\Stored No");
				storage.WriteString("Defaults", "Params1", "");
			}
			// The designer's EndInit initializes the plug-in, which loads the answers and registers.
			ContextResolverPlugIn plugIn = new ContextResolverPlugIn();
			try {
				Assert.Equal(ContextResult.Satisfied, CodeRush.Context.Satisfied("Editor\\Stored Yes"));
				Assert.Equal(ContextResult.NotSatisfied, CodeRush.Context.Satisfied("Editor\\Stored No"));
				Assert.False(CodeRush.Context.Satisfied(new[] { "Editor\\Stored Yes", "Editor\\Stored No" }, false));
			}
			finally {
				CodeRush.Context.RegisterContextResolver(null);
				plugIn.Dispose();
			}
		}

		[Fact]
		public void AnAnswerThatIgnoresParametersMatchesAnyAndTheFirstMatchWins() {
			Core.Start();
			ContextResolverPlugIn plugIn = new ContextResolverPlugIn();
			DefaultValue any = new DefaultValue("Custom", "a", ContextResult.Unavailable);
			any.IgnoreParameters = true;
			plugIn.DefaultValues.Add(new DefaultValue("Custom", "b", ContextResult.Available));
			plugIn.DefaultValues.Add(any);

			Assert.Equal(ContextResult.Available, plugIn.Resolve("Custom", "b"));
			Assert.Equal(ContextResult.Unavailable, plugIn.Resolve("Custom", "c"));
			Assert.Equal(ContextResult.Unavailable, plugIn.Resolve("Custom", null));
			Assert.Null(plugIn.DefaultValues.Find("custom", "b"));
			CodeRush.Context.RegisterContextResolver(null);
			plugIn.Dispose();
		}
	}
}
