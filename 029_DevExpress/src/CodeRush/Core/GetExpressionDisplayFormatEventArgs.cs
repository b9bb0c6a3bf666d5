/*
 * Event data that lets a subscriber style a preview's display text: it exposes the runtime context
 * and forwards font, color and opacity reads and writes to one FormattableString held by
 * reference, so every change lands in that shared object. SetValues must run before any member
 * other than Context is used, since they all dereference that string.
 */
using System;
using Colors = DevExpress.ZenmeRix.Platform.Drawing.Color;
using FontStyle = DevExpress.ZenmeRix.Platform.Drawing.FontStyle;

namespace DevExpress.CodeRush.Core
{
	public class GetExpressionDisplayFormatEventArgs : EventArgs
	{
		private RuntimeContext _Context;
		private FormattableString _FormattedValue;

		public GetExpressionDisplayFormatEventArgs()
		{
			ClearValues();
		}

		/// <summary>
		/// Stores the FormattableString by reference, so edits made through this object change the
		/// caller's instance.
		/// </summary>
		internal void SetValues(RuntimeContext context, FormattableString formattedValue)
		{
			ClearValues();
			_Context = context;
			_FormattedValue = formattedValue;
		}

		internal void ClearValues()
		{
			_Context = null;
			_FormattedValue = null;
		}

		///<summary>
		///Provides the context for Debugger Visualizer API calls.
		///</summary>
		public RuntimeContext Context
		{
			get { return _Context; }
		}

		public string DisplayText
		{
			get { return _FormattedValue.Value; }
		}

		/// <summary>
		/// Index-based reads return the style currently applied at one character position of the
		/// display text.
		/// </summary>
		public FormattedStringFont GetFontAt(int index)
		{
			return _FormattedValue.GetFontAt(index);
		}

		public Colors GetColorAt(int index)
		{
			return _FormattedValue.GetColorAt(index);
		}

		public double GetOpacityAt(int index)
		{
			return _FormattedValue.GetOpacityAt(index);
		}

		/// <summary>
		/// Each overload passes its arguments unchanged to the matching FormattableString overload,
		/// which decides how startIndex and length select the characters.
		/// </summary>
		public void SetFont(string fontName, double fontSize)
		{
			_FormattedValue.SetFont(fontName, fontSize);
		}

		public void SetFont(string fontName, double fontSize, int startIndex)
		{
			_FormattedValue.SetFont(fontName, fontSize, startIndex);
		}

		public void SetFont(string fontName, double fontSize, int startIndex, int length)
		{
			_FormattedValue.SetFont(fontName, fontSize, startIndex, length);
		}

		public void SetFont(string fontName, double fontSize, FontStyle fontStyle)
		{
			_FormattedValue.SetFont(fontName, fontSize, fontStyle);
		}

		public void SetFont(string fontName, double fontSize, FontStyle fontStyle, int startIndex)
		{
			_FormattedValue.SetFont(fontName, fontSize, fontStyle, startIndex);
		}

		public void SetFont(string fontName, double fontSize, FontStyle fontStyle, int startIndex, int length)
		{
			_FormattedValue.SetFont(fontName, fontSize, fontStyle, startIndex, length);
		}

		public void SetFont(FormattedStringFont font)
		{
			_FormattedValue.SetFont(font);
		}

		public void SetFont(FormattedStringFont font, int startIndex)
		{
			_FormattedValue.SetFont(font, startIndex);
		}

		public void SetFont(FormattedStringFont font, int startIndex, int length)
		{
			_FormattedValue.SetFont(font, startIndex, length);
		}

		public void SetColor(Colors color)
		{
			_FormattedValue.SetColor(color);
		}

		public void SetColor(Colors color, int startIndex)
		{
			_FormattedValue.SetColor(color, startIndex);
		}

		public void SetColor(Colors color, int startIndex, int length)
		{
			_FormattedValue.SetColor(color, startIndex, length);
		}

		public void SetOpacity(double opacity)
		{
			_FormattedValue.SetOpacity(opacity);
		}

		public void SetOpacity(double opacity, int startIndex)
		{
			_FormattedValue.SetOpacity(opacity, startIndex);
		}

		public void SetOpacity(double opacity, int startIndex, int length)
		{
			_FormattedValue.SetOpacity(opacity, startIndex, length);
		}
	}
}
