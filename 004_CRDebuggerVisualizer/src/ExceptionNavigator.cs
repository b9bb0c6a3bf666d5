/*
 * Navigates an exception's stack trace in an HTML report. A single navigation parameter ending in
 * "Inner" instead passes the inner exception to the callback given at construction. Any other
 * request goes to the base call-stack handling.
 */
using System;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.CallStack;

namespace CR_DebuggerVisualizer
{
    internal class ExceptionNavigator : CallStackNavigator
    {
        private readonly ExceptionInfo _Info;
        private readonly Action<ExceptionInfo> _NavigateTo;

        public ExceptionNavigator(HtmlReport report, ExceptionInfo info, WebBrowser browser, Action<ExceptionInfo> navigateTo)
            : base(report, info.StackTrace, browser)
        {
            _NavigateTo = navigateTo;
            _Info = info;
        }

        public ExceptionInfo Info
        {
            get { return _Info; }
        }

        protected override bool DoNavigation(string[] param)
        {
            if (param != null && param.Length == 1 && param[0].EndsWith("Inner"))
            {
                _NavigateTo(_Info.Inner);
                return true;
            }

            return base.DoNavigation(param);
        }
    }
}
