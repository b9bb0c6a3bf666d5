/*
 * Wraps an instance of the Visual Studio TextSpan type and exposes its four line and index fields
 * as properties. The type is found by name and assembly through reflection. The type and each
 * FieldInfo are resolved on first use and cached in static fields. GetRange and SetRange convert
 * between the 0-based span fields and the 1-based SourceRange.
 */
using System;
using System.Reflection;
using DevExpress.ZenmeRix.Utils;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.VisualStudio
{
	internal class TextSpanProxy
	{
		public TextSpanProxy() : this(null) { }
		public TextSpanProxy(object instance)
		{
			// Null is accepted and leaves creation to Instance; any other object must be exactly
			// the TextSpan type, not a subtype.
			if (instance != null && instance.GetType() != TextSpanType)
				throw new System.ArgumentException(string.Format("'instance' must be of type, {0}.", TypeNames.Interops.TextManager.TextSpan), "instance");
			m_Instance = instance;
		}
		#region Static Members
		private static Type g_Type;
		private static Type TextSpanType
		{
			get
			{
				if (g_Type == null)
					g_Type = ReflectionUtils.GetType(TypeNames.Interops.TextManager.TextSpan, AssemblyNames.Interops.TextManager);
				return g_Type;
			}
		}

		private static FieldInfo g_iStartLine;
		private static FieldInfo iStartLineField
		{
			get
			{
				if (g_iStartLine == null)
					g_iStartLine = TextSpanType.GetField("iStartLine");
				return g_iStartLine;
			}
		}

		private static FieldInfo g_iStartIndex;
		private static FieldInfo iStartIndexField
		{
			get
			{
				if (g_iStartIndex == null)
					g_iStartIndex = TextSpanType.GetField("iStartIndex");
				return g_iStartIndex;
			}
		}

		private static FieldInfo g_iEndLine;
		private static FieldInfo iEndLineField
		{
			get
			{
				if (g_iEndLine == null)
					g_iEndLine = TextSpanType.GetField("iEndLine");
				return g_iEndLine;
			}
		}

		private static FieldInfo g_iEndIndex;
		private static FieldInfo iEndIndexField
		{
			get
			{
				if (g_iEndIndex == null)
					g_iEndIndex = TextSpanType.GetField("iEndIndex");
				return g_iEndIndex;
			}
		}

		#endregion
		private object m_Instance;

		public SourceRange GetRange()
		{
			return new SourceRange(StartLine + 1, StartIndex + 1, EndLine + 1, EndIndex + 1);
		}

		public void SetRange(SourceRange range)
		{
			StartLine = range.Start.Line - 1;
			StartIndex = range.Start.Offset - 1;
			EndLine = range.End.Line - 1;
			EndIndex = range.End.Offset - 1;
		}

		public int StartLine
		{
			get { return (int) iStartLineField.GetValue(this.Instance); }
			set { iStartLineField.SetValue(this.Instance, value); }
		}
		public int StartIndex
		{
			get { return (int) iStartIndexField.GetValue(this.Instance); }
			set { iStartIndexField.SetValue(this.Instance, value); }
		}
		public int EndLine
		{
			get { return (int) iEndLineField.GetValue(this.Instance); }
			set { iEndLineField.SetValue(this.Instance, value); }
		}
		public int EndIndex
		{
			get { return (int) iEndIndexField.GetValue(this.Instance); }
			set { iEndIndexField.SetValue(this.Instance, value); }
		}
		public object Instance
		{
			get
			{
				// A null instance is replaced by a new default TextSpan the first time any
				// property is read or written.
				if (m_Instance == null)
					m_Instance = Activator.CreateInstance(TextSpanType);
				return m_Instance;
			}
		}
	}
}
