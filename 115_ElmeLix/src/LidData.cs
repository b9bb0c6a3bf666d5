/*
 * Holds the settings for one linked identifier: its list, start and end source points, client,
 * propagation mode and group, color info, navigation-field flag and formatter names. The shorter
 * constructors chain to the full one, supplying Propagation.None, a null propagation group and
 * isNavField false. Only the formatter names can change after construction.
 */
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace ElmeLix
{
	// This class holds all info about the linked identifier element
	internal class LidData
	{
		LinkedIdentifierList m_List;
		SourcePoint m_Start;
		SourcePoint m_End;
    ILinkClient m_Client;
    
    public LidData( LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, ILinkClient client, LinkColorInfo colorInfo )
      : this( list, startPoint, endPoint, Propagation.None, client, colorInfo )
    {}
    public LidData( LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, ILinkClient client, LinkColorInfo colorInfo )
      : this( list, startPoint, endPoint, propagation, false, client, colorInfo )
    {}
    public LidData( LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, bool isNavField, ILinkClient client, LinkColorInfo colorInfo )
      : this( list, startPoint, endPoint, propagation, null, isNavField, client, colorInfo )
    {}
    private Propagation _Propagation;
    private string _PropagationGroup;
    private LinkColorInfo _ColorInfo;
    private bool _IsNavField;
    public LidData( LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, string propagationGroup, bool isNavField, ILinkClient client, LinkColorInfo colorInfo )
    {
      m_List = list;
      m_Start = startPoint;
      m_End = endPoint;
      m_Client = client;
      _Propagation = propagation;
      _PropagationGroup = propagationGroup;
      _ColorInfo = colorInfo;
      _IsNavField = isNavField;
    }
		/// <summary>
		/// Read through the list on each access, so it requires a non-null list.
		/// </summary>
		public TextDocument TextDocument	{ get { return m_List.TextDocument; } }
		public LinkedIdentifierList List { get { return m_List; } }
		public SourcePoint Start { get { return m_Start; } }
		public SourcePoint End { get { return m_End; } }
		public Propagation Propagation { get { return _Propagation; } }
		public string PropagationGroup { get { return _PropagationGroup; } }
    public LinkColorInfo ColorInfo    { get { return _ColorInfo;    } }
    public bool          IsNavField   { get { return _IsNavField;   } }
    public ILinkClient   Client { get { return m_Client; } }
		/// <summary>
		/// Both names start null until a caller sets them.
		/// </summary>
		string m_InFormatterName;
		string m_OutFormatterName;
		public string InFormatterName { get { return m_InFormatterName; } set { m_InFormatterName = value; } }
		public string OutFormatterName { get { return m_OutFormatterName; } set { m_OutFormatterName = value; } }
	}
}
