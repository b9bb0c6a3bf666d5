using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>&lt;%@ Control ... %&gt;: the directive of a user control (.ascx), with its language, base class and code file as attributes.</summary>
	[Serializable]
	public partial class ControlDirective : AspDirective
	{
		public ControlDirective()
			: base("Control")
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ControlDirective; } }
	}

	/// <summary>&lt;asp:ContentPlaceHolder ID=... runat="server"&gt;: a region of a master page that content pages fill.</summary>
	[Serializable]
	public class ContentPlaceHolder : ServerControlElement
	{
		public ContentPlaceHolder()
		{
		}
		public ContentPlaceHolder(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ContentPlaceHolder; } }
	}

	/// <summary>&lt;asp:Content ContentPlaceHolderID=... runat="server"&gt;: a content page's block that fills a place holder of its master page.</summary>
	[Serializable]
	public class Content : ServerControlElement
	{
		public Content(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Content; } }
	}
}
