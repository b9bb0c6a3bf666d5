/*
 * Exposes the base xUnit environment's Load unchanged through a new method of the same name.
 */
using Xunit;

namespace CR_xUnitTesting
{
	public class MultiAssemblyTestEnvironment : Xunit.MultiAssemblyTestEnvironment
	{
		public new TestAssembly Load(IExecutorWrapper executorWrapper)
		{
			return base.Load(executorWrapper);
		}
	}
}
