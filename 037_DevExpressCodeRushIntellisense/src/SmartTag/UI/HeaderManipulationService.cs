/*
 * Behavior attached to a Border that lets callers set the header's width or clear it. Clearing
 * assigns NaN, which WPF treats as automatic sizing. Both calls do nothing while no Border is
 * attached.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using System;
using System.Windows.Controls;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI
{
    public class HeaderManipulationService : ServiceBase, IHeaderManipulationService
    {
        protected override void OnAttached()
        {
            base.OnAttached();
        }

        public void SetHeaderWidth(double width)
        {
            if (HeaderBorder != null)
                HeaderBorder.Width = width;
        }

        public void ClearHeaderWidth()
        {
            if (HeaderBorder != null)
                HeaderBorder.Width = double.NaN;
        }

        protected override Type AssociatedType
        {
            get { return typeof(Border); }
        }

        public virtual Border HeaderBorder
        {
            get { return AssociatedObject as Border; }
        }
    }
}
