/*
 * Stores colors in two levels, first by group name and then by color name. SetColor creates the
 * outer dictionary on first use and passes a new ColorElement to SetColorBase, which finds or
 * creates the ColorGroup and hands the element to it. Every getter looks up the group and then the
 * element, and returns a neutral value when either is missing: null, Color.Empty or false. Until
 * the first SetColor call, GetGroupNames and GetGroup return null.
 */
namespace CR_TrainingWindow {
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Drawing;
	
	internal class ColorCollection {
        /// <summary>
        /// Stays null until the first SetColor, so every reader checks it before touching it.
        /// </summary>
        private Dictionary<string, ColorGroup> _Colors;

        private void SetColorBase(string groupName, ColorElement colorElement, Dictionary<string, ColorGroup> colors)
        {
            // A null or empty group name drops the element without error; a null key would
            // otherwise throw from the dictionary lookup.
            if (string.IsNullOrEmpty(groupName))
                return;
             
            ColorGroup group = null;
            if (colors.ContainsKey(groupName))
            {
                group = colors[groupName];
                // A key mapped to null gets a fresh group in its place instead of failing on the
                // SetColorElement call below.
                if (group == null)
                {
                    group = new ColorGroup(groupName);
                    colors[groupName] = group;
                }
            }
            else
            {
                 group = new ColorGroup(groupName);
                 colors.Add(groupName, group);

            }

            // Inside the group, an element with the same ColorName replaces the earlier one.
            group.SetColorElement(colorElement);

        }

        /// <summary>
        /// Copies the keys into a new StringCollection, so callers can change the result without
        /// touching the stored groups. Returns null, not an empty collection, before any color is
        /// set.
        /// </summary>
        public StringCollection GetGroupNames()
        {
            if (_Colors == null)
                return null;

            StringCollection result = new StringCollection();
            foreach (string k in _Colors.Keys)
			{
                result.Add(k);
			}


            return result; 

        }
        public ColorGroup GetGroup(string groupName)
        {
            if (string.IsNullOrEmpty(groupName) || _Colors == null || !_Colors.ContainsKey(groupName))
                return null;
            return _Colors[groupName];
        }

		public void SetColor(string groupName, string colorName, Color color, Color defaultColor, bool useDefaultColor)
        {

            if (_Colors == null)
                _Colors = new Dictionary<string, ColorGroup>();

            // Example: SetColor("Editor", "Text", Red, Black, true) followed by GetColor("Editor",
            // "Text") gives Black, because ActiveColor prefers the default while UseDefault is
            // true.
            SetColorBase(groupName, new ColorElement(colorName, color, defaultColor, useDefaultColor), _Colors);
        }

        /// <summary>
        /// Color.Empty marks an unknown group or color name, which callers can test with IsEmpty.
        /// </summary>
        public Color GetColor(string groupName, string colorName)
        {
            ColorElement colorElement = GetColorElement(groupName, colorName, _Colors);
            if (colorElement == null)
                return Color.Empty;
            return colorElement.ActiveColor;
        }

        /// <summary>
        /// Returns false when the group or color is not found, the same as an element stored with
        /// useDefaultColor false.
        /// </summary>
        public bool GetUseDeafultColor(string groupName, string colorName)
        {
            ColorElement colorElement = GetColorElement(groupName, colorName, _Colors);
            if (colorElement == null)
                return false;
            return colorElement.UseDefault;
        }

        public ColorElement GetColorElement(string groupName, string colorName)
        {
            return GetColorElement(groupName, colorName, _Colors);
        }
    
        /// <summary>
        /// Null or empty names are rejected here before they reach ColorGroup.GetColorElement,
        /// whose dictionary lookup would throw on a null key.
        /// </summary>
        private ColorElement GetColorElement(string groupName, string colorName, Dictionary<string, ColorGroup> colors)
        {
            if (colors == null || string.IsNullOrEmpty(groupName) || string.IsNullOrEmpty(colorName) || !colors.ContainsKey(groupName))
                return null;

            ColorGroup group = colors[groupName];
            if (group == null)
                return null;

            return group.GetColorElement(colorName);
        }

    }
}
