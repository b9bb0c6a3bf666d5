/*
 * Holds one named color setting with its group, its normal color and, optionally, a dark-scheme
 * color and a binding name. The constructors set every field and read-only properties expose them;
 * the five-argument constructor chains to the three-argument one, and Clone copies all five fields
 * into a new instance.
 */
using DevExpress.CodeRush.Core;

using C = DevExpress.CodeRush.Core.CodeRush;
using System.Drawing;
namespace CR_TrainingWindow
{
    public class DefaultColor
    {
        private string name;
        private string groupName;
        private Color color;
        private Color darkSchemeColor;
        private string bindingName;

        #region Constructors
        public DefaultColor(string name, string groupName, Color color)
        {
            this.name = name;
            this.groupName = groupName;
            this.color = color;
        }

        /// <summary>
        /// Without this constructor, DarkSchemeColor stays default(Color) and BindingName stays
        /// null.
        /// </summary>
        public DefaultColor(string name, string groupName, Color color, Color darkSchemeColor, string bindingName) : this(name, groupName, color)
        {
            this.bindingName = bindingName;
            this.darkSchemeColor = darkSchemeColor;
        }
        #endregion

        public DefaultColor Clone()
        {
            return new DefaultColor(this.Name, this.GroupName, this.Color)
            {
                darkSchemeColor = this.darkSchemeColor,
                bindingName = this.bindingName
            };
        }

        public bool HasBinding
        {
            // False both for the null left by the three-argument constructor and for an empty
            // binding name.
            get { return string.IsNullOrEmpty(bindingName) == false; }
        }

        public Color Color
        {
            get { return color; }
        }

        public Color DarkSchemeColor
        {
            get { return darkSchemeColor; }
        }

        public string GroupName
        {
            get { return groupName; }
        }

        public string Name
        {
            get { return name; }
        }

        public string BindingName
        {
            get { return bindingName; }
        }

        public override string ToString()
        {
            return this.name;
        }
    }
}
