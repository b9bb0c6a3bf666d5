/*
 * Design-time component describing a designer toolbar button. It holds a section and an image,
 * takes its button name from its site name, and raises Click whenever OnClick is called.
 */
using System;
using DevExpress.CodeRush.Core;
using System.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Design;

namespace DevExpress.CodeRush.PlugInCore
{
    public class CustomDesignerButton : Component
    {
        string _Section;
        TransparentBitmap _Image;

        public CustomDesignerButton() {}
        public CustomDesignerButton(IContainer aContainer)
        {
            // Adding the component to the container gives it a Site, and ButtonName reads its name
            // from that Site.
            aContainer.Add(this);
        }

        public virtual void OnClick(EventArgs ea)
        {
            if(Click != null)
                Click(this, ea);
        }

        [Description("The section (in the Designer Toolbar) where this button resides."), CategoryAttribute("Details")]
        public string Section
        {
            get { return _Section; }
            set { _Section = value; }
        }

        [Description("The image for this custom button."), CategoryAttribute("Appearance")]
        public TransparentBitmap Image
        {
            get { return _Image; }
            set { _Image = value; }
        }

        /// <summary>
        /// Needs a sited component, because an unsited instance has no Site to take a name from.
        /// </summary>
        internal string ButtonName { get { return this.Site.Name; } }

        [Description("Occurs when this button is clicked.")]
        public event EventHandler Click;
    }
}
