/*
 * Gives the ActionHint component a design-time Test verb that points the hint at the current mouse
 * cursor position, so it can be previewed in the designer.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.PlugInCore.Design
{
    internal class ActionHintDesigner : ComponentDesigner
    {
        void OnTest(object aSender, EventArgs ea)
        {
            ActionHint actionHint= (ActionHint)Component;
            Point point= Cursor.Position;
            actionHint.PointTo(point);
        }
        public override DesignerVerbCollection Verbs
        {
            get 
            {
                // Built once on first access and cached in _Verbs, so every call returns the same
                // collection.
                if (_Verbs == null)
                {
                    _Verbs= new DesignerVerbCollection();
                    _Verbs.Add(new DesignerVerb("Test", new EventHandler(OnTest)));  
                }
                return _Verbs;
            }
        }

        DesignerVerbCollection _Verbs;
    }
}
