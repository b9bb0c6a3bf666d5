using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace ElmeLix
{
    // The kinds of link data and links that LinkedIdentifierList creates and LidFactory builds: text links, type-aware
    // links and links with formatters, each carrying the storage's link colours as this version's LidData does.

    /// <summary>The data of a text link.</summary>
    internal class TextLidData : LidData
    {
        public TextLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, ILinkClient client, LinkColorInfo colorInfo)
            : base(list, startPoint, endPoint, client, colorInfo)
        {
        }
        public TextLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, string propagationGroup, bool isNavField, ILinkClient client, LinkColorInfo colorInfo)
            : base(list, startPoint, endPoint, propagation, propagationGroup, isNavField, client, colorInfo)
        {
        }
    }

    /// <summary>A link built from TextLidData: a plain link over text.</summary>
    internal class TextLinkedIdentifier : LinkedIdentifier
    {
        public TextLinkedIdentifier(TextLidData data)
            : base(data)
        {
        }
    }

    /// <summary>The data of a type-aware link, which keeps the type client for the link's character checks.</summary>
    internal class TypeAwareLidData : LidData
    {
        readonly ITypeLinkClient _TypeClient;
        public TypeAwareLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, ITypeLinkClient client, LinkColorInfo colorInfo)
            : this(list, startPoint, endPoint, Propagation.Normal, null, false, client, colorInfo)
        {
        }
        public TypeAwareLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, string propagationGroup, bool isNavField, ITypeLinkClient client, LinkColorInfo colorInfo)
            : base(list, startPoint, endPoint, propagation, propagationGroup, isNavField, client, colorInfo)
        {
            _TypeClient = client;
        }
        public ITypeLinkClient TypeClient { get { return _TypeClient; } }
    }

    /// <summary>A link whose typed characters and text are checked by its type client.</summary>
    internal class TypeAwareLinkedIdentifier : LinkedIdentifier
    {
        readonly ITypeLinkClient _TypeClient;
        public TypeAwareLinkedIdentifier(TypeAwareLidData data)
            : base(data)
        {
            _TypeClient = data.TypeClient;
        }
        public override bool IsValidChar(char ch, string text, int position)
        {
            return _TypeClient.IsValidInsert(ch, text, position);
        }
        public override int GetFirstInvaldCharIndex(string text)
        {
            return _TypeClient.GetFirstInvaldCharIndex(text);
        }
    }

    /// <summary>The data of a link whose text goes in and out through the named formatters.</summary>
    internal class FormattableLidData : LidData
    {
        public FormattableLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, ILinkClient client, LinkColorInfo colorInfo, string inFormatterName, string outFormatterName)
            : base(list, startPoint, endPoint, client, colorInfo)
        {
            InFormatterName = inFormatterName;
            OutFormatterName = outFormatterName;
        }
    }

    /// <summary>A link built from FormattableLidData (the link applies the formatters it is given).</summary>
    internal class FormattableLinkedIdentifier : LinkedIdentifier
    {
        public FormattableLinkedIdentifier(FormattableLidData data)
            : base(data)
        {
        }
    }
}
