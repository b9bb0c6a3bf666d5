/*
 * Holds one named color together with a default color and a flag that chooses between them.
 * ActiveColor reads the flag on every call, so changing UseDefault, Color or DefaultColor through
 * the setters takes effect at once. The name is fixed at construction.
 */
namespace CR_TrainingWindow {
    using System.Drawing;
	internal class ColorElement
    {
		private Color _Color;
        private Color _DefaultColor;
        private bool _UseDefault;
        private string _ColorName;

        /// <summary>
        /// Example: with Color Red, DefaultColor Black and UseDefault true, this gives Black; set
        /// UseDefault to false and it gives Red.
        /// </summary>
        public Color ActiveColor
        {
          get
          {
            if (UseDefault)
              return DefaultColor;
            return _Color;
          }
        }

        public string ColorName
        {
            get 
            {
                // A null name reads as the placeholder, so ColorGroup stores all null-named
                // elements under that one key, and each replaces the last.
                if (_ColorName == null)
                    return "Color name";
                return _ColorName;
            }
        }

		public ColorElement(string colorName, Color color, Color defaultColor, bool useDeafult)
        {
            _ColorName = colorName;
            _Color = color;
            _DefaultColor = defaultColor;
            _UseDefault = useDeafult;
        }


		public Color Color {
			get { return _Color; }
            set { _Color = value; }
		}

		public Color DefaultColor {
			get { return _DefaultColor; }
            set { _DefaultColor = value; }
		}

		public bool UseDefault {
			get { return _UseDefault; }
            set { _UseDefault = value; }
		}
    }

}
