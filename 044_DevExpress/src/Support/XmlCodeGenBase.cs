namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Writes XML documentation comments: each line starts with the language's prefix (/// or
	/// '''); the comment's nodes are its XML (elements with their attributes as detail nodes, and
	/// text), and a comment without nodes is written from its text (Name).
	/// </summary>
	public abstract class XmlCodeGenBase : LanguageElementCodeGenBase
	{
		XmlDocComment _Comment;

		protected XmlCodeGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			XmlDocComment comment = element as XmlDocComment;
			if (comment != null)
				GenerateXmlDocComment(comment);
			else if (element is XmlElement && !(element is HtmlElement))
			{
				// An element of a doc comment on its own (a tag to add to a comment): a comment line of its own.
				StartLine();
				GenerateXmlNode((XmlNode)element);
			}
			else
				return false;
			return true;
		}

		/// <summary>The prefix of each line of a doc comment.</summary>
		protected abstract void GenerateXmlPrefix();
		/// <summary>What follows the prefix on each line: a space.</summary>
		protected virtual void StartXmlCommentLine(XmlDocComment xmlComment)
		{
			Code.Write(" ");
		}

		protected virtual void GenerateXmlDocComment(XmlDocComment xmlComment)
		{
			XmlDocComment outer = _Comment;
			_Comment = xmlComment;
			try
			{
				StartLine();
				if (xmlComment.NodeCount == 0)
					WriteText(xmlComment.Name);
				else
				{
					object previous = null;
					foreach (object node in xmlComment.Nodes)
					{
						// The white space after the last element (the comment's line end) starts no comment line.
						if (node is XmlText && node == xmlComment.Nodes[xmlComment.NodeCount - 1] && ((XmlText)node).Name.Trim().Length == 0)
							continue;
						// An element that follows another (a summary's param, returns) starts a comment line of its own.
						if (previous is XmlElement && node is XmlElement)
						{
							Code.WriteLine();
							StartLine();
						}
						GenerateXmlNode(node as XmlNode);
						previous = node;
					}
				}
			}
			finally
			{
				_Comment = outer;
			}
		}

		void StartLine()
		{
			GenerateXmlPrefix();
			StartXmlCommentLine(_Comment);
		}
		/// <summary>Text of the comment: each line break starts a new comment line.</summary>
		void WriteText(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;
			string[] lines = text.Replace("\r\n", "\n").Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0)
				{
					Code.WriteLine();
					StartLine();
				}
				Code.Write(lines[i].Trim());
			}
		}

		/// <summary>A node of the comment's XML: text, or an element with its attributes and content.</summary>
		protected virtual void GenerateXmlNode(XmlNode node)
		{
			if (node == null)
				return;
			if (node is XmlText)
			{
				WriteText(node.Name);
				return;
			}
			GenerateXmlElementOpenTag(node);
			if (node.NodeCount == 0)
				return;
			foreach (object child in node.Nodes)
				GenerateXmlNode(child as XmlNode);
			if (node is XmlElement)
				GenerateXmlElementCloseTag((XmlElement)node);
			else
				GenerateXmlElementCloseTag(node);
		}
		/// <summary>&lt;name attribute="value"&gt;, or &lt;name/&gt; for an element without content.</summary>
		protected virtual void GenerateXmlElementOpenTag(XmlNode element)
		{
			Code.Write("<" + element.Name);
			for (int i = 0; i < element.DetailNodeCount; i++)
			{
				XmlAttribute attribute = element.DetailNodes[i] as XmlAttribute;
				if (attribute != null)
					Code.Write(" " + attribute.Name + "=\"" + attribute.Value + "\"");
			}
			Code.Write(element.NodeCount == 0 ? "/>" : ">");
		}
		protected virtual void GenerateXmlElementCloseTag(XmlNode element)
		{
			Code.Write("</" + element.Name + ">");
		}
		/// <summary>The close tag of an element of the doc comment's XML.</summary>
		protected virtual void GenerateXmlElementCloseTag(XmlElement element)
		{
			GenerateXmlElementCloseTag((XmlNode)element);
		}
	}
}
