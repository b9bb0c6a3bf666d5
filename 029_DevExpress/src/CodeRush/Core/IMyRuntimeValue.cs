/*
 * Extends IRuntimeValue internally with an integer reading, a priority, typed child lookup and a
 * value separator.
 */
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core {
  internal interface IMyRuntimeValue : IRuntimeValue {
    int GetIntValue();
    int Priority { get; }
    IMyRuntimeValue GetChildVariable(string name);
    string ValueSeparator { get; }
  }
}
