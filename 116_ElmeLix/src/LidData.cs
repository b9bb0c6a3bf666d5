using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace ElmeLix
{
		/// <summary>
		/// Data for construction Linked Identifier
		/// </summary>
		internal class LidData
		{
				/// <summary>
				/// Constructor.
				/// </summary>
				/// <param name="list">List that contains the linked identifier.</param>
				/// <param name="startPoint">Link start point.</param>
				/// <param name="endPoint">Link end point.</param>
				/// <param name="client">Client that owns link.</param>
				public LidData(LinkedIdentifierList list,
						SourcePoint startPoint,
						SourcePoint endPoint,
						ILinkClient client)
						: this(list, startPoint, endPoint, Propagation.Automatic, client)
				{ }
				/// <summary>
				/// Constructor.
				/// </summary>
				/// <param name="list">List that contains the linked identifier.</param>
				/// <param name="startPoint">Link start point.</param>
				/// <param name="endPoint">Link end point.</param>
				/// <param name="propagation">Specifies how link is propagating.</param>
				/// <param name="client">Client that owns link.</param>
				public LidData(LinkedIdentifierList list,
						SourcePoint startPoint,
						SourcePoint endPoint,
						Propagation propagation,
						ILinkClient client
                        )
						: this(list, startPoint, endPoint, propagation, false, client)
				{
				}
				/// <summary>
				/// Constructor.
				/// </summary>
				/// <param name="list">List that contains the linked identifier.</param>
				/// <param name="startPoint">Link start point.</param>
				/// <param name="endPoint">Link end point.</param>
				/// <param name="propagation">Specifies how link is propagating.</param>
				/// <param name="client">Client that owns link.</param>
				public LidData(LinkedIdentifierList list,
						SourcePoint startPoint,
						SourcePoint endPoint,
						Propagation propagation,
						bool isNavField,
						ILinkClient client
                        )
						: this(list, startPoint, endPoint, propagation, null, isNavField, client)
				{
				}


        /// <summary>
        /// All other constructors end here; propagation defaults to Automatic and the group to
        /// null.
        /// </summary>
        public LidData(LinkedIdentifierList list,
            SourcePoint startPoint,
            SourcePoint endPoint,
            Propagation propagation,
            String propagationGroup,
            bool isNavField,
            ILinkClient client                        )
        {
            m_List = list;
            m_Start = startPoint;
            m_End = endPoint;
            m_Client = client;
            _Propagation = propagation;
            _PropagationGroup = propagationGroup;
            _IsNavField = isNavField;
        }

				/// <summary>
				/// Gets Text Document link provided for.
				/// </summary>
				public TextDocument TextDocument
				{
						// Throws when constructed with a null list.
						get { return m_List.TextDocument; }
				}
				/// <summary>
				/// Gets list linked identifier was created in.
				/// </summary>
				public LinkedIdentifierList List
				{
						get { return m_List; }
				}

				/// <summary>
				/// Gets start source point for the new link.
				/// </summary>
				public SourcePoint Start
				{
						get { return m_Start; }
				}
				/// <summary>
				/// Gets end source point for the new link.
				/// </summary>
				public SourcePoint End
				{
						get { return m_End; }
				}
				/// <summary>
				/// Gets specifying how link is propagating.
				/// </summary>
				public Propagation Propagation
				{
						get { return _Propagation; }
				}
        public String PropagationGroup
        {
            get { return _PropagationGroup; }
        }
				public bool IsNavField
				{
						get { return _IsNavField; }
				}
				/// <summary>
				/// Gets client that owns link.
				/// </summary>
				public ILinkClient Client
				{
						get { return m_Client; }
				}
				/// <summary>
				/// Gets or sets name of formatter that formats link text when link text is calculated.
				/// </summary>
				public String InFormatterName
				{
						get { return m_InFormatterName; }
						set { m_InFormatterName = value; }
				}
				/// <summary>
				/// Gets or sets name of formatter that formats link text when link text is changed.
				/// </summary>
				public String OutFormatterName
				{
						get { return m_OutFormatterName; }
						set { m_OutFormatterName = value; }
				}
				// Memeber variables
                private LinkedIdentifierList m_List;
				private SourcePoint m_Start;
				private SourcePoint m_End;
				private ILinkClient m_Client;

				private Propagation _Propagation;
        private String _PropagationGroup;
        private bool _IsNavField;

        private String m_InFormatterName;
				private String m_OutFormatterName;
		}
}
