/*
 * Provides helpers for exceptions. ToExceptionInfo copies a live exception's message, type name,
 * source, HResult, parsed stack trace and ArgumentException parameter name into an ExceptionInfo.
 * IsArgumentException decides from a call-stack type whether it counts as an argument exception
 * and remembers each positive answer in a shared name list.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Core.CallStack;
using System.Linq;

namespace CR_DebuggerVisualizer
{
    internal static class ExceptionHelper
    {
        /// <summary>
        /// Read through reflection, looked up on the first call and then reused by every later
        /// call.
        /// </summary>
        private static PropertyInfo _HResultProperty;

        public static ExceptionInfo ToExceptionInfo(this Exception ex)
        {
            if (ex == null)
            {
                return null;
            }

            string type = ex.GetType().ToString();
            // Turns generic arity markers into angle brackets. For example, List`1[System.Int32]
            // first becomes List<System.Int32], and the bracket replacement then gives
            // List<System.Int32>.
            type = Regex.Replace(type, "`\\d+\\[", "<").Replace("]", ">");

            if (_HResultProperty == null)
                _HResultProperty = typeof(Exception).GetProperty("HResult");
            int hResult = (int)_HResultProperty.GetValue(ex, null);

            var stackTrace = CallStackParser.ParseStackTrace(ex.StackTrace);
            var argEx = ex as ArgumentException;
            // Exceptions that are not ArgumentException get an empty parameter name rather than
            // null.
            var paramName = argEx != null ? argEx.ParamName : string.Empty;

            return new ExceptionInfo
            {
                Message = ex.Message,
                Type = type,
                Source = ex.Source,
                StackTrace = stackTrace,
                HResult = hResult.ToString(),
                Unhandled = false,
                ParameterName = paramName,
            };
        }

        public static bool IsArgumentException(DevExpress.CodeRush.Core.CallStack.TypeInfo type)
        {
            if (type == null)
            {
                return false;
            }

            // The name list is checked first, so the type's own check runs only for names not seen
            // before. Each type that check recognizes is appended, so the list grows without
            // duplicates.
            if (_KnownArgumentExceptions.Contains(type.NavigationName))
            {
                return true;
            }

            if (type.IsArgumentException())
            {
                _KnownArgumentExceptions.Add(type.NavigationName);
                return true;
            }

            return false;
        }

        private static List<string> _KnownArgumentExceptions = new List<string> {
            "System.ArgumentException",
            "System.ArgumentNullException",
            "System.ArgumentOutOfRangeException",
            "System.IndexOutOfRangeException",
            "System.ComponentModel.InvalidAsynchronousStateException",
            "System.ComponentModel.InvalidEnumArgumentException",
            "System.DuplicateWaitObjectException",
            "System.Globalization.CultureNotFoundException",
            "System.IO.Log.ReservationNotFoundException",
            "System.Text.DecoderFallbackException",
            "System.Text.EncoderFallbackException",
        };
    }
}
