/*
 * Gives a ShortcutsHint component a design-time "Test" verb that shows the hint through the
 * CodeRush hints service, so it can be tried from the designer.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.Core
{
    internal class ShortcutsHintDesigner : ComponentDesigner
    {
        DesignerVerbCollection _Verbs;

        private void OnTest(object aSender, System.EventArgs ea)
        {
            // The cast assumes the designer is attached to a ShortcutsHint; any other component
            // type throws InvalidCastException here.
            ShortcutsHint sh = (ShortcutsHint)this.Component;
            CodeRush.Hints.ShowShortcutsHint(sh, true, true);
        }

        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                // Built on the first read and reused afterwards, so every read returns the same
                // one-verb collection.
                if (_Verbs == null)
                {
                    _Verbs = new DesignerVerbCollection();

                    // Add verb list
                    _Verbs.Add(new DesignerVerb("Test", new System.EventHandler(this.OnTest)));
                }
                return _Verbs;
            }
        }
    }
}
