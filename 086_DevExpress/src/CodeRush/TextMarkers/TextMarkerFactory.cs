/*
 * Creates TextMarker instances for a document and translates each TextMarkerType into the numeric
 * marker type the text manager has registered for it. The translation goes from the enum to a Guid
 * in Constants, then from the Guid to an id through IVsTextManager.GetRegisteredMarkerTypeID, with
 * 0 on any failure. CreateTextMarker finds the editor buffer by the document's full path, returns
 * null when none is found, and enables text classification only for dead-code markers and only
 * when the host version is not Dev10, a check made once and cached.
 */
namespace DevExpress.CodeRush.TextMarkers
{
    using DevExpress.CodeRush.Common;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Diagnostics;
    using DevExpress.CodeRush.Diagnostics.Core;
    using DevExpress.CodeRush.Shell;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Common;
    using DevExpress.ZenmeRix.Win32;
    using Microsoft.VisualStudio.TextManager.Interop;
    using System;
    using System.Runtime.InteropServices;

    public static class TextMarkerFactory
    {
        /// <summary>
        /// Null until the first CreateTextMarker call; from then on it holds the cached Dev10 check
        /// for the rest of the process.
        /// </summary>
        private static bool? isVS2010;

        /// <summary>
        /// Unlisted enum values fall through to Guid.Empty, which GetMarkerType passes to the text
        /// manager like any other Guid.
        /// </summary>
        private static Guid TextMarkerTypeToGuid(TextMarkerType markerType)
        {
            switch (markerType)
            {
                case TextMarkerType.Hint:
                    return DevExpress.CodeRush.Shell.Constants.IID_OnTheFlyHintMarkerId;

                case TextMarkerType.Warning:
                    return DevExpress.CodeRush.Shell.Constants.IID_OnTheFlyWarningMarkerId;

                case TextMarkerType.DeadCode:
                    return DevExpress.CodeRush.Shell.Constants.IID_DeadCodeMarkerId;

                case TextMarkerType.Error:
                    return DevExpress.CodeRush.Shell.Constants.IID_OnTheFlyErrorMarkerId;

                case TextMarkerType.LightCodeSmell:
                    return DevExpress.CodeRush.Shell.Constants.IID_CodeSmellLightMarkerId;

                case TextMarkerType.ModerateCodeSmell:
                    return DevExpress.CodeRush.Shell.Constants.IID_CodeSmellModerateMarkerId;

                case TextMarkerType.SevereCodeSmell:
                    return DevExpress.CodeRush.Shell.Constants.IID_CodeSmellSevereMarkerId;

                case TextMarkerType.DuplicateCode:
                    return DevExpress.CodeRush.Shell.Constants.IID_DuplicateCodeMarkerId;
            }
            return Guid.Empty;
        }

        internal static int GetMarkerType(TextMarkerType markerType)
        {
            int markerTypeId;
            IVsTextManager service = DevExpress.CodeRush.Shell.Services.GetService<SVsTextManager, IVsTextManager>();
            if (service == null)
            {
                Log.SendMsg("Can't get IVsTextManager instance, this happens when DevExpress.CodeRush.Library is not registered properly!");
                return 0;
            }
            Guid rguidMarkerTypeId = TextMarkerTypeToGuid(markerType);
            // ref is required by the interop signature; the Guid is a local struct copy, so the
            // Constants fields are not affected.
            int hResult = service.GetRegisteredMarkerTypeID(ref rguidMarkerTypeId, out markerTypeId);
            if (HResult.Failed(hResult))
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextManager.GetRegisteredMarkerTypeID().", new object[] { hResult });
                return 0;
            }
            return markerTypeId;
        }

        public static ITextMarker CreateTextMarker(TextMarkerType markerType, TextDocument document, DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            // document is used without a null check, so a null document throws
            // NullReferenceException here.
            IVsTextLines textBuffer = DevExpress.CodeRush.Shell.VsUtils.FindTextBuffer(document.FullName);
            if (textBuffer == null)
            {
                return null;
            }
            if (!isVS2010.HasValue)
            {
                isVS2010 = new bool?(VisualStudioManager.Version == DevExpress.ZenmeRix.Common.VisualStudioVersion.Dev10);
            }
            TextMarker marker = new TextMarker(textBuffer, markerType, range, document.FullName);
            // Set after construction, so the constructor's classification update always sees it
            // false.
            marker.UseTextClassification = !isVS2010.Value && markerType == TextMarkerType.DeadCode;
            return (ITextMarker) marker;
        }
    }
}
