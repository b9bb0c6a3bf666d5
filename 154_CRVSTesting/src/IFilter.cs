using Microsoft.VisualStudio.TestPlatform.ObjectModel;

namespace CR_VSTesting
{
  /// <summary>
  /// One of the IDE's filters, asked of a discovered test case.
  /// </summary>
  public interface IFilter
  {
    bool Filter(TestCase msTest);

    /// <summary>
    /// True when the filter asks for disabled tests to be run (the user ran them directly).
    /// </summary>
    bool RunIgnoredTests { get; }
  }
}
