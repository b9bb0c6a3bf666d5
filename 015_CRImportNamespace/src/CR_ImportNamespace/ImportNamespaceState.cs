/*
 * Carries one settable Hashtable, TypeNameIndex, which stays null until assigned.
 */
using System.Collections;
using DevExpress.CodeRush.Extensions;

namespace CR_ImportNamespace
{
  public class ImportNamespaceState
  {
    public Hashtable TypeNameIndex { get; set; }

    public ImportNamespaceState()
    {
    }
  }
}
