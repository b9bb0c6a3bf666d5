using System.ComponentModel;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions
{
	/// <summary>
	/// The test provider a plug-in drops on its surface (or a TestFixture creates): its tests,
	/// their set-up, tear-down and run all come from TestProviderBase.
	/// </summary>
	public class TestProvider : TestProviderBase
	{
		public TestProvider()
		{
		}
		public TestProvider(IContainer container) : base(container)
		{
		}
	}
}
