/*
 * Wraps one DefaultColor as a color setting in the training window's color group, named
 * "Group.Element" so that Settings.GetColor can rebuild the same name to find it. An entry with a
 * binding follows a Text Editor color setting by default. The others use their own light or
 * dark-scheme color when defaults are collected, and their light color when restored.
 */
namespace CR_TrainingWindow
{
    using System.Drawing;
    using System.Text;
    using DevExpress.CRDevelopmentServices;
    using DevExpress.CodeRush.Core;

    /// <summary>
    /// Color setting for training window
    /// </summary>
	public class TWColorSetting : ColorSetting, IListElement
	{
		/// <summary>
		/// defaultColor must be stored before SetName runs, because GroupName and ElementName read
		/// it to build the name.
		/// </summary>
		public TWColorSetting(DefaultColor defaultColor)
		{
            this.defaultColor = defaultColor;
            this.Description = defaultColor.Name;
            this.DefaultColor = defaultColor.Color;
            if (defaultColor.HasBinding)
            {
                this.DefaultBindingGroup = STR_TextEditor;
                this.DefaultBindingColorSetting = defaultColor.BindingName;
            }
            this.SetName();
		}

        DefaultColor defaultColor;
        const string STR_TextEditor = "Text Editor";

        public string GroupName
        {
            get
            {
                return this.defaultColor.GroupName;
            }
        }

        public string ElementName
        {
            get
            {
                return this.defaultColor.Name;
            }
        }

        public override string ToString()
        {
            return this.ElementName;
        }

        void SetName()
        {
            this.Name = GetName(this.GroupName, this.ElementName);
        }

        /// <summary>
        /// "Templates" and "Typed part" give "Templates.Typed part". An empty group gives the
        /// element name alone with no dot, and both empty give an empty string.
        /// </summary>
        public static string GetName(string groupName, string elementName)
        {
            StringBuilder buf = new StringBuilder();
            if (!string.IsNullOrEmpty(groupName))
            {
                buf.Append(groupName);
                buf.Append(".");
            }
            if (!string.IsNullOrEmpty(elementName))
                buf.Append(elementName);
            return buf.ToString();
        }

        /// <summary>
        /// Picks one default in order of precedence: first a binding to the Text Editor setting,
        /// then the dark-scheme color when the scheme is dark and that color is not Color.Empty,
        /// and otherwise the light color.
        /// </summary>
        public void CollectDefaults(DecoupledStorage storage, CollectDefaultColorSettingsEventArgs ea)
        {
            if (this.defaultColor.HasBinding)
            {
                ea.SetDefaultBinding(this, STR_TextEditor, this.defaultColor.BindingName);
                return;
            }

            if(ea.IsDarkScheme && this.defaultColor.DarkSchemeColor != Color.Empty)
            {
                ea.SetDefaultColor(this, this.defaultColor.DarkSchemeColor);
                return;
            }

            ea.SetDefaultColor(this.Name, this.defaultColor.Color);
        }


        /// <summary>
        /// Counts as the default binding only when both the setting name and its parent group's
        /// name match the values set in the constructor.
        /// </summary>
        bool IsDefaultBinding(ColorSetting binding)
        {
            if (binding == null)
                return false;

            return
              (binding.Name == this.DefaultBindingColorSetting) &&
              (binding.ParentGroup != null) &&
              (binding.ParentGroup.Name == this.DefaultBindingGroup);
        }

        public bool UseDefaultColor
        {
            get
            {
                ColorSetting binding = Binding;
                return
                  (binding != null) &&
                  IsDefaultBinding(binding)
                  ;
            }
            // When set to true, the setting binds only if the Text Editor setting is found. The
            // else branch runs only when the getter returned true, so Binding is non-null there;
            // its current color is copied first so the displayed color stays the same after
            // unbinding.
            set
            {
                if (UseDefaultColor == value)
                    return;
                if (value)
                {
                    ColorSetting setting = CodeRush.Color.GetColorSetting(this.DefaultBindingGroup, this.DefaultBindingColorSetting);
                    if (setting != null)
                        this.Binding = setting;
                }
                else
                {
                    this.Color = this.Binding.Color;
                    this.Binding = null;
                }
            }
        }

        /// <summary>
        /// Bound entries restore through the base class. Unbound ones return to the light-scheme
        /// DefaultColor set in the constructor, whatever the scheme.
        /// </summary>
        public override void RestoreDefaults()
        {
            if (this.defaultColor.HasBinding)
            {
                base.RestoreDefaults();
                return;
            }
            this.Color = this.DefaultColor;
        }
	}
}
