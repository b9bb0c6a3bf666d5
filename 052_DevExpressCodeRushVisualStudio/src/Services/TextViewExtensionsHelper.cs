/*
 * Calls two generic static methods by reflection on the type returned by
 * RoslynServiceUtils.GetITextViewExtensionsType. Each method is closed over the caller's property
 * type and ITextView. Every exception, including a missing method, is logged and swallowed, so
 * callers see only a no-op or a false result.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using System;

namespace DevExpress.CodeRush.VisualStudio.Services {
    class TextViewExtensionsHelper {
        const string StrAddPerSubjectBufferProperty = "AddPerSubjectBufferProperty";
        const string StrTryGetPerSubjectBufferProperty = "TryGetPerSubjectBufferProperty";
        static public void AddPerSubjectBufferProperty(ITextView textView, ITextBuffer subjectBuffer, object key, Type propertyType, object value) {
            try {
                // The arguments must match the target method's parameter order: view, subject
                // buffer, key, value.
                RoslynServiceUtils.GetITextViewExtensionsType().
                    GetMethod(StrAddPerSubjectBufferProperty).MakeGenericMethod(new Type[] { propertyType, typeof(ITextView) }).
                    Invoke(null, new object[] { textView, subjectBuffer, key, value } );
            } catch (Exception ex) {
                Log.SendException(ex);
            }
        }
        static public bool TryGetPerSubjectBufferProperty(ITextView textView, ITextBuffer subjectBuffer, object key, Type propertyType, out object value) {
            value = null;
            try {
                var method = RoslynServiceUtils.GetITextViewExtensionsType().
                    GetMethod(StrTryGetPerSubjectBufferProperty).MakeGenericMethod(new Type[] { propertyType, typeof(ITextView) });
                // Reflection writes the method's out argument back into the argument array, so the
                // value is read from index 3 after the call. On a false result, value is reset to
                // null.
                object[] parameters = new object[] { textView, subjectBuffer, key, value };
                var result = (bool)method.Invoke(null, parameters);
                if (result)
                    value = (object)parameters[3];
                else
                    value = null;
                return result;
            }
            catch (Exception ex) {
                Log.SendException(ex);
                return false;
            }
        }
    }
}
