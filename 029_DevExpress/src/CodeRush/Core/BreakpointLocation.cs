/*
 * Snapshot of a debugger breakpoint's location, copied field by field from an EnvDTE80
 * Breakpoint2. It lets a location be compared with a live breakpoint or with another snapshot and
 * used as a hash key. Both Equals overloads compare the same seven fields, and GetHashCode
 * concatenates those fields into one string.
 */
using EnvDTE;
using EnvDTE80;

namespace DevExpress.CodeRush.Core {
    public class BreakpointLocation {
        public BreakpointLocation(Breakpoint2 breakpoint) {
            File = breakpoint.File;
            FileColumn = breakpoint.FileColumn;
            FileLine = breakpoint.FileLine;
            FunctionColumnOffset = breakpoint.FunctionColumnOffset;
            FunctionLineOffset = breakpoint.FunctionLineOffset;
            FunctionName = breakpoint.FunctionName;
            LocationType = breakpoint.LocationType;
        }

        public string File { get; set; }
        public int FileColumn { get; set; }
        public int FileLine { get; set; }
        public int FunctionColumnOffset { get; set; }
        public int FunctionLineOffset { get; set; }
        public string FunctionName { get; set; }
        public dbgBreakpointLocationType LocationType { get; set; }

        public override bool Equals(object obj) {
            // An object of another type becomes null under "as", so that overload returns false
            // and the BreakpointLocation comparison is tried next.
            return Equals(obj as Breakpoint2) || Equals(obj as BreakpointLocation);
        }

        public override int GetHashCode() {
            // The fields are joined with no separator, so different field values can yield the
            // same string; that only causes hash collisions, since Equals still compares each
            // field.
            string key = string.Concat(new object[] { File, FileLine, FileColumn, FunctionName, FunctionLineOffset, FunctionColumnOffset, LocationType });
            return key.GetHashCode();
        }

        public bool Equals(Breakpoint2 breakpoint) {
            // String == compares by value and is case-sensitive, so file paths differing only in
            // letter case are treated as different locations.
            return breakpoint != null
                && File == breakpoint.File
                && FileColumn == breakpoint.FileColumn
                && FileLine == breakpoint.FileLine
                && FunctionColumnOffset == breakpoint.FunctionColumnOffset
                && FunctionLineOffset == breakpoint.FunctionLineOffset
                && FunctionName == breakpoint.FunctionName
                && LocationType == breakpoint.LocationType;
        }

        public bool Equals(BreakpointLocation location) {
            return location != null
                && File == location.File
                && FileColumn == location.FileColumn
                && FileLine == location.FileLine
                && FunctionColumnOffset == location.FunctionColumnOffset
                && FunctionLineOffset == location.FunctionLineOffset
                && FunctionName == location.FunctionName
                && LocationType == location.LocationType;
        }
    }
}
