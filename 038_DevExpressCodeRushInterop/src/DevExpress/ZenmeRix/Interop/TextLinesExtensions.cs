namespace DevExpress.ZenmeRix.Interop
{
    using System;
    using DevExpress.ZenmeRix.Common;
    using Microsoft.VisualStudio.TextManager.Interop;

    /// <summary>
    /// The IDE text buffer's queries with their failure as None instead of an HRESULT. Lines,
    /// indexes and positions are 0-based, as the buffer takes them.
    /// </summary>
    public static class TextLinesExtensions
    {
        static bool Succeeded(int hr)
        {
            return hr >= 0;
        }

        /// <summary>The line and index of a character position.</summary>
        public static Option<Tuple<int, int>> GetLineIndexOfPosition(this IVsTextLines buffer, int position)
        {
            int line, index;
            if (buffer == null || !Succeeded(buffer.GetLineIndexOfPosition(position, out line, out index)))
                return Option<Tuple<int, int>>.None;
            return Option<Tuple<int, int>>.Some(Tuple.Create(line, index));
        }
        public static Option<int> GetPositionOfLineIndex(this IVsTextLines buffer, int line, int index)
        {
            int position;
            if (buffer == null || !Succeeded(buffer.GetPositionOfLineIndex(line, index, out position)))
                return Option<int>.None;
            return Option<int>.Some(position);
        }
        /// <summary>The number of characters in the buffer.</summary>
        public static Option<int> GetSize(this IVsTextLines buffer)
        {
            int size;
            if (buffer == null || !Succeeded(buffer.GetSize(out size)))
                return Option<int>.None;
            return Option<int>.Some(size);
        }
        public static Option<int> GetLastLine(this IVsTextLines buffer)
        {
            int line, index;
            if (buffer == null || !Succeeded(buffer.GetLastLineIndex(out line, out index)))
                return Option<int>.None;
            return Option<int>.Some(line);
        }
        public static Option<int> GetLineLength(this IVsTextLines buffer, int line)
        {
            int length;
            if (buffer == null || !Succeeded(buffer.GetLengthOfLine(line, out length)))
                return Option<int>.None;
            return Option<int>.Some(length);
        }
        /// <summary>The text of a line, without its line break.</summary>
        public static Option<string> GetLineText(this IVsTextLines buffer, int line)
        {
            Option<int> length = GetLineLength(buffer, line);
            if (length.IsNone)
                return Option<string>.None;
            string text;
            if (!Succeeded(buffer.GetLineText(line, 0, line, length.Value, out text)))
                return Option<string>.None;
            return Option<string>.Some(text ?? string.Empty);
        }
        /// <summary>A marker of the given type on one point of the buffer, reporting to the client.</summary>
        public static Option<IVsTextLineMarker> CreateLineMarker(this IVsTextLines buffer, int markerType, int line, int index, IVsTextMarkerClient client)
        {
            IVsTextLineMarker[] markers = new IVsTextLineMarker[1];
            if (buffer == null || !Succeeded(buffer.CreateLineMarker(markerType, line, index, line, index, client, markers)) || markers[0] == null)
                return Option<IVsTextLineMarker>.None;
            return Option<IVsTextLineMarker>.Some(markers[0]);
        }
    }
}
