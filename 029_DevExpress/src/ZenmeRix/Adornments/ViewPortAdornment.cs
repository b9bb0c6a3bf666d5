/*
 * Base for adornments pinned to a point in a text view, given in either screen or view
 * coordinates, that keep the view they were created for. The binding comes from the CodeRush
 * binding manager and is null when the adornment service or its binding manager is unavailable.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    public abstract class ViewPortAdornment : VisualObjectAdornment
    {
        #region Fields
        private TextView _TextView;
        #endregion Fields

        #region Constructors
        public ViewPortAdornment(TextView textView, Point point, bool isScreenPoint) : this(string.Empty, textView, point, isScreenPoint) { }
        /// <summary>
        /// This method is static so it can run in the base constructor call, before any instance
        /// state exists.
        /// </summary>
        private static IElementFrame CreatePointBinding(TextView textView, Point point, bool isScreenPoint)
        {
            if (CodeRush.Adornments == null)
                return null;

            if (CodeRush.Adornments.BindingManager == null)
                return null;

            return CodeRush.Adornments.BindingManager.CreatePointBinding(textView, point, isScreenPoint);
        }
        public ViewPortAdornment(string feature, TextView textView, Point point, bool isScreenPoint)
            : base(feature, CreatePointBinding(textView, point, isScreenPoint))
        {
            _TextView = textView;
        }
        #endregion Constructors

        #region Public Properties
        public TextView TextView
        {
            get { return _TextView; }
        }
        #endregion Public Properties
    }
}
