/*
 * Holds a piece of code text and a flag saying whether it is highlighted. All three constructors
 * set both values through SetValues, and both stay freely settable afterwards.
 */
namespace DevExpress.CodeRush.Core
{
	public class PreviewCode
	{
        private string _Text;

        private bool _IsHighlighted;

        /// <summary>
        /// The parameterless constructor starts with empty text and no highlighting.
        /// </summary>
        private const string STR_DefaultText = "";

        private const bool BOOL_IsHighlighted = false;

		public PreviewCode()
		{
			SetValues(STR_DefaultText,BOOL_IsHighlighted);
		}

        public PreviewCode(string text)
        {
            SetValues(text, false);
        }

		public PreviewCode(string text, bool isHighlighted)
		{
			SetValues(text, isHighlighted);
		}

		private void SetValues(string text, bool isHighlighted)
		{
            _Text = text;
			_IsHighlighted = isHighlighted;
		}

		public string Text
		{
            get { return _Text; }
            set { _Text = value; }
		}

		public bool IsHighlighted
		{
            get { return _IsHighlighted; }
            set { _IsHighlighted = value; }
		}
	}
}
