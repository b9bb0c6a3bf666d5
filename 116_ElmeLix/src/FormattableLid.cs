using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace ElmeLix
{
    /// <summary>
    /// Data for construction formattable linked identifier
    /// </summary>
    internal class FormattableLidData : LidData
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list">List that contains the linked identifier.</param>
        /// <param name="startPoint">Link start point.</param>
        /// <param name="endPoint">Link end point.</param>
        /// <param name="client">Client that owns link.</param>
        /// <param name="inFormatterName">Name of incoming formatter</param>
        /// <param name="outFormatterName">Name of outgoing formatter</param>
        public FormattableLidData(LinkedIdentifierList list,
            SourcePoint startPoint,
            SourcePoint endPoint,
            ILinkClient client,
            string inFormatterName,
            string outFormatterName)
            : base(list, startPoint, endPoint, client)
        {
            // The base data sets formatter names only through these properties, so they are
            // assigned after construction.
            InFormatterName = inFormatterName;
            OutFormatterName = outFormatterName;
        }
    }

    internal class FormattableLinkedIdentifier : LinkedIdentifier
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">Data to construct linked identifier</param>
        public FormattableLinkedIdentifier(FormattableLidData data)
            : base(data)
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list">List that contains the linked identifier.</param>
        /// <param name="start">Link start point.</param>
        /// <param name="end">Link end point.</param>
        /// <param name="client">Client that owns link.</param>
        /// <param name="inFormatterName">Name of incoming formatter</param>
        /// <param name="outFormatterName">Name of outgoing formatter</param>
        protected internal FormattableLinkedIdentifier(LinkedIdentifierList list,
            SourcePoint start,
            SourcePoint end,
            ILinkClient client,
            string inFormatterName,
            string outFormatterName)
            : base(list, start, end, client)
        {
            // Unlike the data constructor, this one rejects null formatter names.
            if (inFormatterName == null)
                throw new ArgumentNullException("inFormatterName");
            if (outFormatterName == null)
                throw new ArgumentNullException("outFormatterName");

            InFormatterName = inFormatterName;
            OutFormatterName = outFormatterName;
        }

		/// <summary>
		/// Creates data required to reconstruct this object
		/// </summary>
		/// <returns>New <see cref="LidData"/></returns>
		public override LidData GetData()
		{
			// Points are copied out of the live positions so the data can rebuild the link later.
			return new FormattableLidData(
				InnerList, 
				Start.ToSourcePoint(),
				End.ToSourcePoint(), 
				Client,
				InFormatterName,
				OutFormatterName);
		}
    }
}
