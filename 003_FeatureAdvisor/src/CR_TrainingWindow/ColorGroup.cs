/*
 * Holds the color elements of one named group, keyed by each element's ColorName. The dictionary
 * is created on the first SetColorElement call. Before that, GetColorNames returns null,
 * GetColorElement returns null and ColorsCount is 0. ColorCollection creates the groups and adds
 * elements to them through SetColorElement.
 */
namespace CR_TrainingWindow {
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Drawing;

	internal class ColorGroup {
        /// <summary>
        /// Created on the first SetColorElement call; null until then.
        /// </summary>
        private Dictionary<string, ColorElement> _ColorElements;
        private string _GroupName;

		public ColorGroup(string groupName)
        {
            _GroupName = groupName;
        }

        /// <summary>
        /// Returns a copy of the keys, so callers can change it freely; null when no element has
        /// been added.
        /// </summary>
        public StringCollection GetColorNames()
        {
            if (_ColorElements == null)
                return null;

            StringCollection result = new StringCollection();
            foreach (string k in _ColorElements.Keys)
			{
                result.Add(k);
			}


            return result; 

        }

        public void SetColorElement(ColorElement colorElement)
        {
            if (colorElement == null)
                return;

            string name = colorElement.ColorName;
            // An empty name skips the element. A null name never gets here, because
            // ColorElement.ColorName turns null into a placeholder.
            if (string.IsNullOrEmpty(name))
                return;

            if (_ColorElements == null)
                _ColorElements = new Dictionary<string, ColorElement>();

            // A duplicate name overwrites the stored element, so the group keeps the last one
            // added for each name.
            if (_ColorElements.ContainsKey(name))
                _ColorElements[name] = colorElement;
            else
                _ColorElements.Add(name, colorElement);
        }

        public ColorElement GetColorElement(string colorName)
        {
            // Once the dictionary exists, a null colorName makes ContainsKey throw;
            // ColorCollection's lookup rejects null and empty names before calling this.
            if (_ColorElements == null || !_ColorElements.ContainsKey(colorName))
                return null;

            return _ColorElements[colorName];
        }

		public string Name {
            get 
            {
                if (_GroupName == null)
                    return "Color group";
                return _GroupName;
            }
        }

		public int ColorsCount {
			get {
                if (_ColorElements == null)
                    return 0;
                return _ColorElements.Count;
            }
		}

		public Color GroupColor {
            // The same constant for every group; it does not depend on the stored elements.
            get { return Color.Blue; }
		}

    }

}
