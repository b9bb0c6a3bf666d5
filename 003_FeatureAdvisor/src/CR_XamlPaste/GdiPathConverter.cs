/*
 * Turns the geometry string of one WPF Path into source text that builds an equivalent GDI+
 * GraphicsPath, in Visual Basic or the active CodeRush language. The constructor declares the path
 * variable and captures the geometry text. Convert walks that text, tracking the current point in
 * previousPoint and the read position in index, and appends helper calls such as start, line,
 * bezier and close to the caller's path-building buffer. AddPaintingSection appends the fill and
 * outline calls for the same variable. Each emitted helper or pen sets a flag on
 * ActionFuncSectionNeeds so the caller knows which helper definitions the generated code relies
 * on.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;
using System.Windows.Media;
using System.Windows.Shapes;
using DevExpress.CodeRush.Core;
using Path = System.Windows.Shapes.Path;

#endregion

namespace CR_XamlPaste
{
    internal class GdiPathConverter
    {
        private readonly ActionFuncSectionNeeds actionFuncSectionNeeds;
        private readonly GdiBrushes gdiBrushes;
        private readonly StringBuilder drawMethodFuncActionSection;
        private readonly StringBuilder drawMethodPaintingSection;
        private readonly StringBuilder drawMethodPathBuildingSection;
        private GraphicsPath graphicsPath;
        /// <summary>
        /// Geometry text from Path.Data; GetFillRule trims its fill-rule prefix before parsing
        /// starts.
        /// </summary>
        private string data;
        private readonly bool isBasic;
        private string name;
        private readonly System.Windows.Shapes.Path path;
        private string terminator;
        private string memberAccessor;
        /// <summary>
        /// Read position in data, shared by Convert and GetNextDouble; each parse step leaves it on
        /// the first character it did not consume.
        /// </summary>
        private int index;
        /// <summary>
        /// Current pen point in absolute coordinates; relative commands are offset from it, and
        /// every segment starts at it.
        /// </summary>
        private PointF previousPoint;
        /// <summary>
        /// Set from the case of the command letter before each dispatch, so lowercase commands read
        /// relative offsets.
        /// </summary>
        private bool isRelative;

        public void AddPaintingSection()
        {
            drawMethodPaintingSection.AppendLine();

            if (path.Fill != null)
                gdiBrushes.Fill(drawMethodPaintingSection, "FillPath", path.Fill, name);

            if (path.Stroke != null)
            {
                // An outline needs a pen, so the caller is told to emit pen-creation support.
                actionFuncSectionNeeds.AddNewPen = true;
                gdiBrushes.Outline(drawMethodPaintingSection, "DrawPath", path.Stroke, path.StrokeThickness, name);
            }
        }

        private void DeclarePathInstance(bool isBasic, int pathNum)
        {
            // For example, pathNum 3 gives the variable name "p3", which every later emitted
            // statement refers to.
            name = "p" + pathNum;
            if (isBasic)
                drawMethodPathBuildingSection.AppendLine(String.Format("Dim {0} As GraphicsPath = New GraphicsPath()", name));
            else
                drawMethodPathBuildingSection.AppendLine(String.Format("GraphicsPath {0} = new GraphicsPath();", name));
        }

        public GdiPathConverter(bool isBasic, ActionFuncSectionNeeds actionFuncSectionNeeds, StringBuilder drawMethodFuncActionSection, StringBuilder drawMethodPaintingSection, StringBuilder drawMethodPathBuildingSection, GdiBrushes gdiBrushes, Path path, int pathNum)
        {
            this.gdiBrushes = gdiBrushes;
            this.path = path;
            this.actionFuncSectionNeeds = actionFuncSectionNeeds;
            this.isBasic = isBasic;
            this.drawMethodPathBuildingSection = drawMethodPathBuildingSection;
            this.drawMethodPaintingSection = drawMethodPaintingSection;
            this.drawMethodFuncActionSection = drawMethodFuncActionSection;
            // Accessor and terminator come from the active CodeRush language, so emitted calls
            // match the target syntax.
            memberAccessor = CodeRush.Language.MemberAccessOperator;
            terminator = CodeRush.Language.StatementTerminator;
            DeclarePathInstance(isBasic, pathNum);
            data = path.Data.ToString();
        }

        private void AddPathCall(string methodName, string parameters = "")
        {
            drawMethodPathBuildingSection.AppendLine(name + memberAccessor + methodName + "(" + parameters + ")" + terminator);
        }

        private void AddFuncCall(string methodName, string parameters = "")
        {
            // With no arguments the path variable is the only argument, as in "close(p0)".
            if (parameters == "" || parameters == null)
                drawMethodPathBuildingSection.AppendLine(methodName + "(" + name + ")" + terminator);
            else
                drawMethodPathBuildingSection.AppendLine(methodName + "(" + name + ", " + parameters + ")" + terminator);
        }

        /// <summary>
        /// Starts true so the first segment of the path, and the first one after each close, is
        /// preceded by a start call.
        /// </summary>
        private bool figureIsClosed = true;
        private void AddToPath(string methodName, string parameters)
        {
            if (figureIsClosed)
            {
                figureIsClosed = false;
                actionFuncSectionNeeds.AddStart = true;
                AddFuncCall("start");
            }

            AddFuncCall(methodName, parameters);
        }
        
        private FillRule GetFillRule()
        {
            FillRule result;

            // A leading F1 marks the nonzero fill rule; F0 or no prefix is treated as even-odd.
            if (data.StartsWith("F1"))
            {
                data = data.Substring(2);
                result = FillRule.NonZero;
            }
            else
            {
                if (data.StartsWith("F0"))
                    data = data.Substring(2);
                result = FillRule.EvenOdd;
            }

            return result;
        }

        private double GetNextDouble()
        {
            // Steps past the character at the current position, which is the command letter or the
            // separator left by the previous number.
            index++;
            string next = String.Empty;
            bool started = false;

            while (index < data.Length)
            {
                char c = data[index];
                     
                // A new number starts with a digit, '-', '+', or '.'
                if (char.IsDigit(c) || c == '.' || !started && (c == '-' || c == '+') ||
                    // An 'e' or 'E', and a sign right after it, only continues a number that has already started
                    started && (c == 'e' || c == 'E') ||
                    started && (c == '-' || c == '+') && (next.EndsWith("e") || next.EndsWith("E")))
                {
                    started = true;
                    next += c;
                }
                else if (started) // Otherwise if we've started parsing the number...
                    return double.Parse(next);

                index++;
            }

            // Reaching the end of the text ends the last number; if no digits were found at all, 0
            // is returned.
            return started ? double.Parse(next) : 0.0;
        }

        private PointF GetNextPoint()
        {
            double x = GetNextDouble();
            double y = GetNextDouble();
            return new PointF((float)x, (float)y);
        }

        private void MoveToRelative()
        {
            var p = GetNextPoint();

            // Relative move: from (10, 20), "m 5 -5" moves to (15, 15); no path call is emitted
            // for a move.
            PointF location = new PointF(p.X + previousPoint.X, p.Y + previousPoint.Y);

            previousPoint = location;
        }

        private void MoveToAbsolute()
        {
            var p = GetNextPoint();

            PointF location = new PointF(p.X, p.Y);

            previousPoint = location;
        }

        private string XY(PointF point)
        {
            // Invariant culture keeps '.' as the decimal separator, so the emitted literals stay
            // valid code in any locale.
            return String.Format(CultureInfo.InvariantCulture, "{0}, {1}", point.X, point.Y);
        }

        private void AddLine(PointF pt1, PointF pt2)
        {
            actionFuncSectionNeeds.AddLine = true;
            AddToPath("line", String.Format("{0}, {1}", XY(pt1), XY(pt2)));
        }

        private void AddCubicBezier(PointF startPoint, PointF controlPoint1, PointF controlPoint2, PointF endPoint)
        {
            actionFuncSectionNeeds.AddBezier = true;
            AddToPath("bezier", String.Format("{0}, {1}, {2}, {3}", XY(startPoint), XY(controlPoint1), XY(controlPoint2), XY(endPoint)));
        }

        private void StraightLine()
        {
            PointF endPoint = GetNextPoint();
            if (isRelative)
                endPoint = new PointF(previousPoint.X + endPoint.X, previousPoint.Y + endPoint.Y);

            AddLine(previousPoint, endPoint);

            previousPoint = endPoint;
        }

        private void HorizontalLine()
        {
            float x = (float)GetNextDouble();
            // From (10, 20), "h 5" ends at (15, 20), while "H 5" ends at (5, 20); the y coordinate
            // is kept.
            PointF endPoint = new PointF(isRelative ? previousPoint.X + x : x, previousPoint.Y);

            AddLine(previousPoint, endPoint);

            previousPoint = endPoint;
        }

        private void VerticalLine()
        {
            double height = GetNextDouble();

            // Only y changes: from (10, 20), "v 5" ends at (10, 25), while "V 5" ends at (10, 5).
            PointF endPoint = new PointF(previousPoint.X, isRelative ? previousPoint.Y + (float)height : (float)height);

            AddLine(previousPoint, endPoint);

            previousPoint = endPoint;
        }

        private void CubicBezier()
        {
            PointF controlPoint1 = GetNextPoint();
            PointF controlPoint2 = GetNextPoint();
            PointF endPoint = GetNextPoint();
            // Both control points and the end point are offset from the same start point, not from
            // one another.
            if (isRelative)
            {
                controlPoint1 = new PointF(previousPoint.X + controlPoint1.X, previousPoint.Y + controlPoint1.Y);
                controlPoint2 = new PointF(previousPoint.X + controlPoint2.X, previousPoint.Y + controlPoint2.Y);
                endPoint = new PointF(previousPoint.X + endPoint.X, previousPoint.Y + endPoint.Y);
            }

            AddCubicBezier(previousPoint, controlPoint1, controlPoint2, endPoint);

            previousPoint = endPoint;
        }

        private void QuadraticBezier()
        {
            index++;

        }

        private void SmoothCubicBezier()
        {
            index++;

        }

        private void SmoothQuadraticBezier()
        {
            index++;

        }

        private void EllipticalArc()
        {
            index++;

        }

        private void Close()
        {
            // The close call is appended directly rather than through AddToPath, so it does not
            // trigger a start call.
            AddFuncCall("close");
            actionFuncSectionNeeds.AddClose = true;
            figureIsClosed = true;
        }

        private static bool IsRepeatable(char lastChar)
        {
            return lastChar == 'l' || lastChar == 'L';
        }

        public void Convert()
        {
            // GraphicsPath defaults to alternate (even-odd) filling, so only the nonzero rule
            // needs an explicit FillMode line.
            if (GetFillRule() == FillRule.NonZero)
                drawMethodPathBuildingSection.AppendLine(name + memberAccessor + "FillMode = FillMode.Winding" + terminator);

            index = 0;
            previousPoint = new PointF(0, 0);
            char lastChar = '\0';

            while (index < data.Length)
            {
                char c = data[index];

                // A space stands in for an implicit command: after l or L it repeats the line, and
                // after m or M it becomes a line of the same case. For example, "M 0 0 10 10"
                // draws a line to (10, 10). After any other command the space is skipped.
                if (c == ' ')
                {
                    if (IsRepeatable(lastChar))
                        c = lastChar;
                    else
                    {
                        if (lastChar == 'm' || lastChar == 'M')
                            c = lastChar == 'm' ? 'l' : 'L';
                        else
                        {
                            index++;
                            continue;
                        }
                    }
                }

                // The implicit command chosen for a space gets its case checked here as well, so
                // relativity carries over.
                isRelative = char.IsLower(c);

                if (c == 'm')
                    MoveToRelative();
                else if (c == 'M')
                    MoveToAbsolute();
                else if (c == 'l' || c == 'L')
                    StraightLine();
                else if (c == 'h' || c == 'H')
                    HorizontalLine();
                else if (c == 'v' || c == 'V')
                    VerticalLine();
                else if (c == 'c' || c == 'C')
                    CubicBezier();
                else if (c == 'q' || c == 'Q')
                    QuadraticBezier();
                else if (c == 's' || c == 'S')
                    SmoothCubicBezier();
                else if (c == 't' || c == 'T')
                    SmoothQuadraticBezier();
                else if (c == 'a' || c == 'A')
                    EllipticalArc();
                else if (c == 'z' || c == 'Z')
                {
                    Close();
                    // The other command handlers consume their own letter through GetNextDouble; z
                    // takes no numbers, so its letter is skipped here.
                    index++;
                }
                else
                    index++;

                // The resolved command is stored, not the space, so a run of implicit coordinates
                // keeps repeating the same command.
                lastChar = c;
            }
        }
    }
}
