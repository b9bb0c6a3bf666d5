/*
 * Pairs a CodeRush event key with a settable profile flag; ToString returns the key's enum member
 * name, which is the text shown in the list.
 */
using System;

using static DevExpress.CodeRush.Core.EventNexus;

namespace DX_Profiling
{
  public class EventProfilingInfo
  {
    string _DisplayName;
    CodeRushEventKey _EventKey;
    bool _NeedsProfiling;

    public EventProfilingInfo(CodeRushEventKey eventKey, bool needsProfiling)
    {
      _EventKey = eventKey;
      _NeedsProfiling = needsProfiling;
      // If the key is not a defined enum member, Enum.GetName returns null, and so does ToString.
      _DisplayName = Enum.GetName(typeof(CodeRushEventKey), eventKey);
    }

    public override string ToString()
    {
      return _DisplayName;
    }

    public string DisplayName { get { return _DisplayName; } }
    public CodeRushEventKey EventKey { get { return _EventKey; } }
    public bool NeedsProfiling { get { return _NeedsProfiling; } set { _NeedsProfiling = value; } }
  }

}
