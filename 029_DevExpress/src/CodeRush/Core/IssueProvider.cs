/*
 * Toolbox-visible issue provider that must be constructed with a container.
 */
using DevExpress.CodeRush.Core;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
  [ToolboxItem(true)]
  public class IssueProvider : CodeIssueProvider {
    public IssueProvider(IContainer container) : base(container) { }
  }
}
