/*
 * Paints an issue icon from six Bezier paths. DrawElements fills the paths from GetSkull, GetJaw
 * and GetCrossBones light gray and outlines them in gray, then fills the paths from GetLeftEye,
 * GetRightEye and GetNose a darker gray with no outline. Every Get method copies _StartPoint into
 * a local, builds a PointF array through NewPoint calls that share one running point passed by
 * ref, and passes the array to GraphicsPath.AddBeziers. No state is kept between calls: each path
 * is created fresh, painted, then disposed. What matters is the painting order in DrawElements and
 * the entry order in each table.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DevExpress.CodeRush.Core.CodeIssues.Icons {
	/// <summary>
	/// Has no fields of its own, so every shape is rebuilt from its coordinate table on each
	/// DrawElements call and an edit to a table takes effect on the next call, with no cached path
	/// to clear.
	/// </summary>
	public class DeadCode : IssueIcon {
        /// <summary>
        /// Paints in layers. Where shapes overlap, later Fill calls cover earlier ones, so the
        /// three large light shapes go first and the three dark features last. Moving an eye or
        /// nose block above the skull block would let the skull's light fill paint over it. Each
        /// block owns its path only for the span of its using statement.
        /// </summary>
        public override void DrawElements() {
            // Opaque mid gray, 107 in each of red, green and blue, used only to fill the eyes and
            // nose.
            Color brownHighlight = Color.FromArgb(107, 107, 107);
            // Opaque light gray, 219 per channel, shared by the skull, jaw and crossbones fills.
            Color slightlyOffWhite = Color.FromArgb(219, 219, 219);
            // Color.Gray is 128 per channel, a little lighter than the eye color, and strokes the
            // edge of each light shape.
            Color slightlyOffWhiteOutline = Color.Gray;

            // GraphicsPath holds an unmanaged GDI+ handle and each Get method returns a new one,
            // so the using block frees it right after painting instead of leaving one handle per
            // shape per call to the finalizer.
            using (GraphicsPath drawingPath = GetSkull()) {
                // In every block that has both calls, Fill comes before Outline, so the stroke
                // lies over the fill instead of being partly covered by it.
                Fill(drawingPath, slightlyOffWhite);
                Outline(drawingPath, slightlyOffWhiteOutline);
            }

            // Painted after the skull, so where the jaw overlaps it the jaw's fill and outline
            // cover the skull's outline along that edge.
            using (GraphicsPath drawingPath = GetJaw()) {
                Fill(drawingPath, slightlyOffWhite);
                Outline(drawingPath, slightlyOffWhiteOutline);
            }

            // Painted third, over both the skull and the jaw wherever they overlap.
            using (GraphicsPath drawingPath = GetCrossBones()) {
                Fill(drawingPath, slightlyOffWhite);
                Outline(drawingPath, slightlyOffWhiteOutline);
            }

            // Fill only: with no outline call, this shape's edge is just the boundary of its dark
            // fill against whatever was painted beneath it.
            using (GraphicsPath drawingPath = GetLeftEye()) {
                Fill(drawingPath, brownHighlight);
            }

            // Same treatment as the left eye. The two eye paths are each placed from _StartPoint
            // on their own, so either can be edited without moving the other.
            using (GraphicsPath drawingPath = GetRightEye()) {
                Fill(drawingPath, brownHighlight);
            }

            // Last to be painted, so nothing else drawn by this method covers the nose.
            using (GraphicsPath drawingPath = GetNose()) {
                Fill(drawingPath, brownHighlight);
            }
        }

        /// <summary>
        /// Builds the largest path from a table of 112 points: the start point followed by 37
        /// groups of two control points and an end point, which AddBeziers turns into 37 joined
        /// cubic curves. The blank lines in the table do not mark curve boundaries. The first group
        /// holds five entries and the second eighteen, so boundaries are found only by counting.
        /// After the start point, every third entry (indices 3, 6, 9 and so on) ends one curve and
        /// begins the next.
        /// </summary>
        private GraphicsPath GetSkull() {
            // PointF is a value type, so this local is a copy. Whatever the first NewPoint call
            // does to thePoint through ref stays here and never reaches _StartPoint, and thePoint
            // is not read again.
            PointF thePoint = (PointF)_StartPoint;

            // Only this call reads thePoint; every later entry reads nextPoint. That makes this
            // pair of values the only link between the whole skull table and _StartPoint.
            PointF nextPoint = NewPoint(ref thePoint, 99.11292, 0.6478291);
            // C# evaluates array initializer elements left to right, and each NewPoint call
            // receives nextPoint by ref, so every entry is computed from the running point left by
            // the entries before it. The bare nextPoint at index 0 is read before any of those
            // calls and so holds the path's start. Inserting, deleting or reordering one entry can
            // therefore shift every point after it, and it also breaks the point count that
            // AddBeziers needs.
            PointF[] bezierPoints =
            {
                nextPoint,

                NewPoint(ref nextPoint, 16.76378, -0.2869272),
                NewPoint(ref nextPoint, 3.961281, -0.8426654),
                NewPoint(ref nextPoint, 8.292969, 2.598191),
                NewPoint(ref nextPoint, 21.82861, 6.83882),
                NewPoint(ref nextPoint, 8.637878, 17.01572),

                NewPoint(ref nextPoint, 0.9698181, 8.638128),
                NewPoint(ref nextPoint, 0.9698334, 8.638119),
                NewPoint(ref nextPoint, -0.8003235, 5.930061),
                NewPoint(ref nextPoint, -6.105011, 13.88585),
                NewPoint(ref nextPoint, -1.86116, 4.830986),
                NewPoint(ref nextPoint, -1.820908, 0.04605865),
                NewPoint(ref nextPoint, -0.7146149, 3.750999),
                NewPoint(ref nextPoint, -0.7616882, 3.997849),
                NewPoint(ref nextPoint, -0.3654327, 0.5190201),
                NewPoint(ref nextPoint, 2.00647, 8.700462),
                NewPoint(ref nextPoint, 0.5409393, 2.345764),
                NewPoint(ref nextPoint, -5.568039, 4.321983),
                NewPoint(ref nextPoint, -2.00769, 0.4916534),
                NewPoint(ref nextPoint, -3.79126, 0.928566),
                NewPoint(ref nextPoint, -3.128311, -0.6859894),
                NewPoint(ref nextPoint, -4.951447, 0.6752853),
                NewPoint(ref nextPoint, -6.190514, 0.8443451),
                NewPoint(ref nextPoint, 0.03517914, 3.561485),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, -2.418167, 4.038589),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, -1.9785, -2.202873),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, -4.533127, -3.037247),

                NewPoint(ref nextPoint, 0.3562851, 4.322258),
                NewPoint(ref nextPoint, 0.6076431, 7.371132),
                NewPoint(ref nextPoint, 1.481995, 0.06755829),
                NewPoint(ref nextPoint, -2.529305, -0.0957489),
                NewPoint(ref nextPoint, -3.414238, -0.1293411),
                NewPoint(ref nextPoint, -0.1031036, -3.542076),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, -3.297501, -2.202965),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, -2.145561, -0.6123962),

                NewPoint(ref nextPoint, 0.1670609, 2.448196),
                NewPoint(ref nextPoint, 0.5031128, 7.376625),
                NewPoint(ref nextPoint, 1.335678, -3.214005),
                NewPoint(ref nextPoint, -1.399124, 1.344604),
                NewPoint(ref nextPoint, -2.947823, 2.832939),
                NewPoint(ref nextPoint, -1.448853, -5.402969),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),

                NewPoint(ref nextPoint, -1.575027, -6.211708),
                NewPoint(ref nextPoint, -1.282814, -0.02984619),
                NewPoint(ref nextPoint, -2.423416, -0.05656433),
                NewPoint(ref nextPoint, 0.005210876, 5.0131),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 2.893059, 5.440773),

                NewPoint(ref nextPoint, -5.531067, -0.300705),
                NewPoint(ref nextPoint, -2.785637, -0.1514053),
                NewPoint(ref nextPoint, 2.057465, -9.553497),

                NewPoint(ref nextPoint, -2.569336, -0.575325),
                NewPoint(ref nextPoint, -2.635338, -0.5900574),
                NewPoint(ref nextPoint, 0.2171555, 5.179436),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0.6784668, 4.46698),

                NewPoint(ref nextPoint, -3.536301, -0.0611496),
                NewPoint(ref nextPoint, -3.108185, -0.05373383),
                NewPoint(ref nextPoint, 1.349503, -6.187813),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0.9759521, -3.983475),

                NewPoint(ref nextPoint, -2.075119, -0.238739),
                NewPoint(ref nextPoint, -2.676689, -0.3080292),
                NewPoint(ref nextPoint, 0.03868103, 4.530243),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, -1.525948, 4.004631),

                NewPoint(ref nextPoint, -0.6724014, -0.1495819),
                NewPoint(ref nextPoint, -3.476891, -0.773407),
                NewPoint(ref nextPoint, 1.278549, -2.714478),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, -0.9327087, -3.658524),

                NewPoint(ref nextPoint, -1.265625, 0.1705399),
                NewPoint(ref nextPoint, -1.859222, 0.2506332),
                NewPoint(ref nextPoint, -1.191505, 2.595566),

                NewPoint(ref nextPoint, -0.2467804, -0.4597015),
                NewPoint(ref nextPoint, -7.460075, -13.8949),
                NewPoint(ref nextPoint, -6.11911, 4.45636),
                NewPoint(ref nextPoint, -2.248871, -0.1073685),
                NewPoint(ref nextPoint, -2.283649, -0.1089325),
                NewPoint(ref nextPoint, -5.920834, 3.221695),
                NewPoint(ref nextPoint, 0.7301292, -18.90012),
                NewPoint(ref nextPoint, -11.14268, -16.46224),
                NewPoint(ref nextPoint, -2.047371, -16.09159),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0.7473526, -14.64231),
                NewPoint(ref nextPoint, 3.942417, -4.44944),
                NewPoint(ref nextPoint, 2.14003, -5.23859),
                NewPoint(ref nextPoint, 4.542923, -7.80174),
                NewPoint(ref nextPoint, 15.30046, -6.296189),
                NewPoint(ref nextPoint, 14.94695, -6.15068),
                NewPoint(ref nextPoint, -1.117325, 1.431451),
                NewPoint(ref nextPoint, 5.222687, -0.6656126),
                NewPoint(ref nextPoint, 4.432426, -0.5649011),
                NewPoint(ref nextPoint, 7.177116, 0.4810427),
                NewPoint(ref nextPoint, 6.85656, 0.08385837),
            };

            // A new, empty path. The caller takes ownership and must dispose it, which
            // DrawElements does with using.
            GraphicsPath theGraphicsPath = new GraphicsPath();
            // AddBeziers needs exactly 3n+1 points: one start point plus three per curve, with
            // each curve's end point serving as the next curve's start. Here 112 = 3 × 37 + 1.
            // GDI+ rejects any other count with an ArgumentException, so one stray added or
            // removed entry makes this method throw.
            theGraphicsPath.AddBeziers(bezierPoints);
            return theGraphicsPath;
        }

        /// <summary>
        /// Built the same way as GetSkull, from its own offset and a table of 127 points: 3 × 42 +
        /// 1, so 42 curves. Many groups repeat nearly identical control offsets, such as 0.7738647,
        /// 0.3898697 followed by 0.7738724, 0.3898621. These are still separate positions in the
        /// sequence and cannot be merged into one entry without breaking the point count.
        /// </summary>
        private GraphicsPath GetJaw() {
            // Starts again from _StartPoint, not from where the skull path ended, so editing the
            // skull table never moves the jaw.
            PointF thePoint = (PointF)_StartPoint;

            // This offset alone ties the jaw table to _StartPoint. It differs from the skull's, so
            // the two paths are positioned independently.
            PointF nextPoint = NewPoint(ref thePoint, 95.60504, 134.8981);
            // Curve boundaries again come from position alone. The first group after the start
            // point holds fourteen entries, so the first curve ends on its third entry and the
            // fourth curve on its twelfth. The fifth curve ends on the first entry of the next
            // group.
            PointF[] bezierPoints =
            {
                nextPoint,

                NewPoint(ref nextPoint, -9.15126, 0),
                NewPoint(ref nextPoint, -12.70237, -4.481628),
                NewPoint(ref nextPoint, -3.566536, -1.961044),
                NewPoint(ref nextPoint, -6.544014, -3.598267),
                NewPoint(ref nextPoint, -4.515705, -6.234329),
                NewPoint(ref nextPoint, -0.1251564, -1.91581),
                NewPoint(ref nextPoint, -1.400356, -21.43364),
                NewPoint(ref nextPoint, 1.279621, 3.331451),
                NewPoint(ref nextPoint, 1.137543, -0.08888245),
                NewPoint(ref nextPoint, 1.137543, -0.088974),
                NewPoint(ref nextPoint, -0.6149254, 0.08778381),
                NewPoint(ref nextPoint, 1.256794, 0.7591324),
                NewPoint(ref nextPoint, 1.256794, 0.7590332),
                NewPoint(ref nextPoint, -0.2399864, 5.494141),

                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 1.768143, 10.60052),

                NewPoint(ref nextPoint, 0.7738724, 0.3899536),
                NewPoint(ref nextPoint, 0.7738724, 0.3898621),
                NewPoint(ref nextPoint, 0.518692, -1.050858),
                NewPoint(ref nextPoint, 0.2326431, -0.4760056),
                NewPoint(ref nextPoint, 0.2326431, -0.4759979),
                NewPoint(ref nextPoint, -0.5014801, -2.168457),

                NewPoint(ref nextPoint, 0.5230408, -0.5768738),
                NewPoint(ref nextPoint, 0.5230408, -0.5768738),
                NewPoint(ref nextPoint, 1.24511, 0.3764954),
                NewPoint(ref nextPoint, 0.7738647, 0.3898621),
                NewPoint(ref nextPoint, 0.7738724, 0.3899536),
                NewPoint(ref nextPoint, -1.039337, 3.767906),

                NewPoint(ref nextPoint, 0.7738724, 0.3899612),
                NewPoint(ref nextPoint, 0.7738647, 0.3898621),
                NewPoint(ref nextPoint, 0.7140732, 0.9351501),
                NewPoint(ref nextPoint, 1.816681, -0.3775864),
                NewPoint(ref nextPoint, 1.816681, -0.3776016),
                NewPoint(ref nextPoint, -0.9851303, -0.4287643),

                NewPoint(ref nextPoint, 0.4394608, -0.8990936),
                NewPoint(ref nextPoint, 0.4394608, -0.8990936),
                NewPoint(ref nextPoint, -0.9593201, -2.119476),
                NewPoint(ref nextPoint, 0.2656555, -0.7712173),
                NewPoint(ref nextPoint, 0.2656631, -0.7712097),
                NewPoint(ref nextPoint, 0.4856796, -0.7556458),

                NewPoint(ref nextPoint, 0.7738647, 0.389946),
                NewPoint(ref nextPoint, 0.7738724, 0.3898697),
                NewPoint(ref nextPoint, 0.2316742, -0.2112808),

                NewPoint(ref nextPoint, 0.7738647, 0.3898697),
                NewPoint(ref nextPoint, 0.7738724, 0.3898621),
                NewPoint(ref nextPoint, -0.2767258, 3.578506),

                NewPoint(ref nextPoint, 0.7738647, 0.3898697),
                NewPoint(ref nextPoint, 0.7738724, 0.3899536),
                NewPoint(ref nextPoint, 2.301689, 0.07607269),
                NewPoint(ref nextPoint, 0.9916687, -0.8450012),
                NewPoint(ref nextPoint, 0.9916611, -0.844986),
                NewPoint(ref nextPoint, 0.2470703, -1.234856),

                NewPoint(ref nextPoint, 1.04908, -1.141479),
                NewPoint(ref nextPoint, 1.04908, -1.141487),
                NewPoint(ref nextPoint, 2.752686, 1.50956),

                NewPoint(ref nextPoint, 0.7738647, 0.3899536),
                NewPoint(ref nextPoint, 0.7738724, 0.3898621),
                NewPoint(ref nextPoint, -0.2767334, 4.52594),

                NewPoint(ref nextPoint, 0.7738724, 0.3898544),
                NewPoint(ref nextPoint, 0.7738647, 0.3899612),
                NewPoint(ref nextPoint, 3.885437, -0.7091522),
                NewPoint(ref nextPoint, -0.08367157, -0.6282272),
                NewPoint(ref nextPoint, -0.08367157, -0.6283264),
                NewPoint(ref nextPoint, -0.1657562, -2.605728),

                NewPoint(ref nextPoint, 0.5036316, -0.5557327),
                NewPoint(ref nextPoint, 0.503624, -0.5557327),
                NewPoint(ref nextPoint, 2.757271, 0.738266),

                NewPoint(ref nextPoint, 0.04372406, 0.006950378),
                NewPoint(ref nextPoint, 0.04372406, 0.006866455),
                NewPoint(ref nextPoint, 0.961792, 3.772034),

                NewPoint(ref nextPoint, 0.7738953, 0.3898468),
                NewPoint(ref nextPoint, 0.7738953, 0.3899689),
                NewPoint(ref nextPoint, 4.32122, 0.08146667),
                NewPoint(ref nextPoint, -0.01108551, -1.039879),
                NewPoint(ref nextPoint, -0.01108551, -1.03997),
                NewPoint(ref nextPoint, 1.038979, -1.709938),

                NewPoint(ref nextPoint, -0.01108551, -1.039879),
                NewPoint(ref nextPoint, -0.01108551, -1.03997),
                NewPoint(ref nextPoint, 2.541817, 0.08156586),

                NewPoint(ref nextPoint, 0.7738953, 0.3899536),
                NewPoint(ref nextPoint, 0.7738876, 0.3898621),
                NewPoint(ref nextPoint, 0.4858322, 2.441513),

                NewPoint(ref nextPoint, 0.7738876, 0.3899536),
                NewPoint(ref nextPoint, 0.7738953, 0.3898621),
                NewPoint(ref nextPoint, 1.886169, -0.6067123),
                NewPoint(ref nextPoint, 0.390358, -0.7306671),
                NewPoint(ref nextPoint, 0.390358, -0.7306519),
                NewPoint(ref nextPoint, -0.6558456, -3.070023),

                NewPoint(ref nextPoint, 0.7738953, 0.3898621),
                NewPoint(ref nextPoint, 0.7738876, 0.3899612),
                NewPoint(ref nextPoint, 1.248436, -1.537849),

                NewPoint(ref nextPoint, 0.7738953, 0.389946),
                NewPoint(ref nextPoint, 0.7738876, 0.3898697),
                NewPoint(ref nextPoint, 0.9942322, 5.094391),

                NewPoint(ref nextPoint, 0.7738953, 0.3899536),
                NewPoint(ref nextPoint, 0.7738876, 0.3898621),
                NewPoint(ref nextPoint, 2.252129, -0.1823425),
                NewPoint(ref nextPoint, 0.7870102, -1.154945),
                NewPoint(ref nextPoint, 0.7870102, -1.155037),
                NewPoint(ref nextPoint, -1.697563, -6.879387),

                NewPoint(ref nextPoint, 0.4021454, -0.6821442),
                NewPoint(ref nextPoint, 0.4021454, -0.6822357),
                NewPoint(ref nextPoint, 2.41787, -0.3318329),
                NewPoint(ref nextPoint, 1.247208, 1.014069),
                NewPoint(ref nextPoint, 1.247223, 1.013977),
                NewPoint(ref nextPoint, -1.284119, 0.3173599),

                NewPoint(ref nextPoint, 1.562119, -0.7628784),
                NewPoint(ref nextPoint, 1.562119, -0.762886),
                NewPoint(ref nextPoint, 0.04269409, -7.846863),

                NewPoint(ref nextPoint, 0.4287872, -1.054245),
                NewPoint(ref nextPoint, 0.4288025, -1.054337),
                NewPoint(ref nextPoint, 1.364853, -1.220673),

                NewPoint(ref nextPoint, 1.256775, 0.7590408),
                NewPoint(ref nextPoint, 1.25676, 0.7590408),
                NewPoint(ref nextPoint, 0.2021484, -0.1606522),
                NewPoint(ref nextPoint, 0.574707, 1.296547),
                NewPoint(ref nextPoint, 0.5746918, 1.296455),
                NewPoint(ref nextPoint, -0.9361725, 1.401825),

                NewPoint(ref nextPoint, -0.401123, 2.4179),
                NewPoint(ref nextPoint, -0.3466339, 2.08918),
                NewPoint(ref nextPoint, -0.01902771, 2.682533),
                NewPoint(ref nextPoint, -1.159561, 7.92421),
                NewPoint(ref nextPoint, -0.9672699, 6.610085),
                NewPoint(ref nextPoint, -17.86754, 10.36902),
                NewPoint(ref nextPoint, -20.82065, 1.211975),
            };

            GraphicsPath theGraphicsPath = new GraphicsPath();
            // 127 points satisfy the 3n+1 rule with n = 42; adding or removing a single entry
            // makes AddBeziers throw.
            theGraphicsPath.AddBeziers(bezierPoints);
            return theGraphicsPath;
        }

        /// <summary>
        /// Builds a third independent path the same way, from a 124-point table: 3 × 41 + 1, so 41
        /// curves. The opening group holds 23 entries, so its first 21 close seven curves. Its last
        /// two entries (1.90986, 4.661621 and 1.60498, 0.6577759) are the control points of the
        /// eighth curve, whose end point is the first entry of the next group (5.08959, 0.2846985).
        /// </summary>
        private GraphicsPath GetCrossBones() {
            // A fresh local copy of _StartPoint again, so the crossbones' position does not depend
            // on the jaw table.
            PointF thePoint = (PointF)_StartPoint;

            PointF nextPoint = NewPoint(ref thePoint, 93.67916, 147.7048);
            // Each entry is derived through the shared running point, so a wrong value in an early
            // entry can carry into every later point. When a shape looks off, check the first
            // entry where it goes wrong before any entry after it.
            PointF[] bezierPoints =
            {
                nextPoint,

                NewPoint(ref nextPoint, -8.417381, -0.8621368),
                NewPoint(ref nextPoint, -10.51904, -1.745728),
                NewPoint(ref nextPoint, -6.003937, -5.295425),
                NewPoint(ref nextPoint, -6.003971, -5.295303),
                NewPoint(ref nextPoint, -13.19541, -7.432007),
                NewPoint(ref nextPoint, -5.896881, -3.653854),
                NewPoint(ref nextPoint, -5.896889, -3.653999),
                NewPoint(ref nextPoint, -1.265522, -0.1777649),
                NewPoint(ref nextPoint, -0.4132385, -2.23217),
                NewPoint(ref nextPoint, -0.4132309, -2.232178),
                NewPoint(ref nextPoint, -0.038311, -3.739105),
                NewPoint(ref nextPoint, -4.287128, -2.765366),
                NewPoint(ref nextPoint, -4.287121, -2.765472),
                NewPoint(ref nextPoint, -7.12406, 3.547935),
                NewPoint(ref nextPoint, -1.52663, 2.378769),
                NewPoint(ref nextPoint, -1.52664, 2.378876),
                NewPoint(ref nextPoint, -0.1567688, 2.950325),
                NewPoint(ref nextPoint, -1.590021, 2.143013),
                NewPoint(ref nextPoint, -1.59003, 2.142906),
                NewPoint(ref nextPoint, -6.866679, 3.110329),
                NewPoint(ref nextPoint, 1.909859, 4.661736),
                NewPoint(ref nextPoint, 1.90986, 4.661621),
                NewPoint(ref nextPoint, 1.60498, 0.6577759),

                NewPoint(ref nextPoint, 5.08959, 0.2846985),
                NewPoint(ref nextPoint, 5.08959, 0.2846832),
                NewPoint(ref nextPoint, 8.387409, -2.94902),
                NewPoint(ref nextPoint, 3.170702, 0.6526489),
                NewPoint(ref nextPoint, 3.170708, 0.6526489),
                NewPoint(ref nextPoint, 24.66071, 11.90701),
                NewPoint(ref nextPoint, 5.993973, 2.240799),
                NewPoint(ref nextPoint, 5.993965, 2.240891),
                NewPoint(ref nextPoint, 1.15815, 1.556747),
                NewPoint(ref nextPoint, -0.01293945, 3.071091),
                NewPoint(ref nextPoint, -0.01293945, 3.070969),
                NewPoint(ref nextPoint, -23.13657, 9.954865),

                NewPoint(ref nextPoint, -3.941982, 0.9412689),
                NewPoint(ref nextPoint, -3.941978, 0.9413605),
                NewPoint(ref nextPoint, -13.87807, -1.994675),
                NewPoint(ref nextPoint, -3.90925, 0.8808746),
                NewPoint(ref nextPoint, -3.909239, 0.8808746),
                NewPoint(ref nextPoint, -6.065101, 5.528122),
                NewPoint(ref nextPoint, 1.463439, 6.264908),
                NewPoint(ref nextPoint, 1.46344, 6.265015),
                NewPoint(ref nextPoint, 6.599741, -2.361557),

                NewPoint(ref nextPoint, 1.75709, 2.562866),
                NewPoint(ref nextPoint, 1.75709, 2.562851),
                NewPoint(ref nextPoint, -1.72769, 2.78096),
                NewPoint(ref nextPoint, 4.802799, 4.140091),
                NewPoint(ref nextPoint, 4.802803, 4.139984),
                NewPoint(ref nextPoint, 7.129517, -6.697617),
                NewPoint(ref nextPoint, 1.940762, -4.684601),
                NewPoint(ref nextPoint, 1.940769, -4.684738),
                NewPoint(ref nextPoint, 6.643162, -4.369858),

                NewPoint(ref nextPoint, 4.198021, -2.670975),
                NewPoint(ref nextPoint, 4.198017, -2.670975),
                NewPoint(ref nextPoint, 27.72028, -13.44121),
                NewPoint(ref nextPoint, 5.242859, 0.2482758),
                NewPoint(ref nextPoint, 5.242805, 0.2481842),
                NewPoint(ref nextPoint, 11.2178, 4.407562),
                NewPoint(ref nextPoint, 9.352699, 6.035156),
                NewPoint(ref nextPoint, 9.352608, 6.035141),
                NewPoint(ref nextPoint, 14.98039, 2.485687),

                NewPoint(ref nextPoint, 4.660202, 5.791229),
                NewPoint(ref nextPoint, 4.660095, 5.791214),
                NewPoint(ref nextPoint, 0.8653107, 4.042114),
                NewPoint(ref nextPoint, 6.321289, 1.576035),
                NewPoint(ref nextPoint, 6.321106, 1.576157),
                NewPoint(ref nextPoint, 5.358902, -3.706757),
                NewPoint(ref nextPoint, -0.1451111, -2.898758),
                NewPoint(ref nextPoint, -0.1451874, -2.898666),
                NewPoint(ref nextPoint, -0.7905121, -1.460831),

                NewPoint(ref nextPoint, 0.4680023, -2.250488),
                NewPoint(ref nextPoint, 0.4680023, -2.250366),
                NewPoint(ref nextPoint, 2.025604, -1.965469),

                NewPoint(ref nextPoint, 0.4680939, -2.250488),
                NewPoint(ref nextPoint, 0.4680023, -2.250366),
                NewPoint(ref nextPoint, 2.551102, -3.58609),
                NewPoint(ref nextPoint, -6.916, -4.940643),
                NewPoint(ref nextPoint, -6.916, -4.940521),
                NewPoint(ref nextPoint, -1.061005, 6.410843),

                NewPoint(ref nextPoint, -6.332596, 0.8288879),
                NewPoint(ref nextPoint, -6.332596, 0.8288879),
                NewPoint(ref nextPoint, -14.37601, -4.698135),
                NewPoint(ref nextPoint, -10.34209, -5.183594),
                NewPoint(ref nextPoint, -10.3422, -5.183578),
                NewPoint(ref nextPoint, -3.896904, 0.02723694),

                NewPoint(ref nextPoint, 0.5842056, -3.206665),
                NewPoint(ref nextPoint, 0.5842972, -3.206696),
                NewPoint(ref nextPoint, 2.8722, -0.1537781),
                NewPoint(ref nextPoint, 8.639603, -4.082977),
                NewPoint(ref nextPoint, 8.639603, -4.082993),
                NewPoint(ref nextPoint, 3.764297, -1.317932),

                NewPoint(ref nextPoint, 8.639496, -4.082977),
                NewPoint(ref nextPoint, 8.639603, -4.08287),
                NewPoint(ref nextPoint, 10.14349, -3.27066),
                NewPoint(ref nextPoint, 2.883911, -1.555542),
                NewPoint(ref nextPoint, 2.883896, -1.555649),
                NewPoint(ref nextPoint, 0.7584991, -0.05003357),

                NewPoint(ref nextPoint, 6.458405, -0.3197784),
                NewPoint(ref nextPoint, 6.458496, -0.3198929),
                NewPoint(ref nextPoint, 4.520096, -3.566254),
                NewPoint(ref nextPoint, -0.6595001, -4.390778),
                NewPoint(ref nextPoint, -0.6595001, -4.390663),
                NewPoint(ref nextPoint, -2.486893, 1.565025),

                NewPoint(ref nextPoint, -3.05751, -2.864647),
                NewPoint(ref nextPoint, -3.057495, -2.864777),
                NewPoint(ref nextPoint, 1.826096, -5.983482),
                NewPoint(ref nextPoint, -8.775894, -1.986397),
                NewPoint(ref nextPoint, -8.776001, -1.986389),
                NewPoint(ref nextPoint, 1.615601, 7.244965),

                NewPoint(ref nextPoint, -3.033997, 2.644714),
                NewPoint(ref nextPoint, -3.033997, 2.644714),
                NewPoint(ref nextPoint, 1.59549, 5.104561),
                NewPoint(ref nextPoint, -2.707794, 1.159798),
                NewPoint(ref nextPoint, -2.707901, 1.15979),
                NewPoint(ref nextPoint, -11.11349, 6.938812),

                NewPoint(ref nextPoint, -6.598602, 2.965897),
                NewPoint(ref nextPoint, -6.598511, 2.965927),
                NewPoint(ref nextPoint, 1.491714, 2.031067),
                NewPoint(ref nextPoint, -9.23391, 4.630569),
                NewPoint(ref nextPoint, -9.233894, 4.630569),
                NewPoint(ref nextPoint, -9.729401, 4.29834),
                NewPoint(ref nextPoint, -10.96514, -0.5945587),
            };

            GraphicsPath theGraphicsPath = new GraphicsPath();
            // 124 points give n = 41 curves, and any edit to the table must keep the count at
            // 3n+1.
            theGraphicsPath.AddBeziers(bezierPoints);
            return theGraphicsPath;
        }

        /// <summary>
        /// Builds a small path from 19 points: 3 × 6 + 1, so six curves. DrawElements fills it dark
        /// on top of the light shapes and never outlines it. Counting from index 0, the end points
        /// are entries 3, 6, 9, 12, 15 and 18, the last being the final row of the table.
        /// </summary>
        private GraphicsPath GetLeftEye() {
            PointF thePoint = (PointF)_StartPoint;

            PointF nextPoint = NewPoint(ref thePoint, 65.79155, 35);
            // After the opening pair, which are the first curve's control points, each group of
            // three reads end, control, control. The final group of four adds the last end point.
            // For example, 0.9669189, 4.920723 at index 3 ends the first curve, and the next two
            // entries steer the second.
            PointF[] bezierPoints =
            {
                nextPoint,

                NewPoint(ref nextPoint, 6.159477, -0.1869736),
                NewPoint(ref nextPoint, 7.611015, 8.306286),

                NewPoint(ref nextPoint, 0.9669189, 4.920723),
                NewPoint(ref nextPoint, 0.9669037, 4.920708),
                NewPoint(ref nextPoint, -2.826958, 5.409702),

                NewPoint(ref nextPoint, -4.292442, 4.06443),
                NewPoint(ref nextPoint, -4.292473, 4.064407),
                NewPoint(ref nextPoint, -1.597595, -4.132217),

                NewPoint(ref nextPoint, -4.98415, 0.7452316),
                NewPoint(ref nextPoint, -4.984146, 0.7452164),
                NewPoint(ref nextPoint, -3.028446, -0.4065552),

                NewPoint(ref nextPoint, -1.716969, -3.048302),
                NewPoint(ref nextPoint, -1.716969, -3.048313),
                NewPoint(ref nextPoint, -1.981899, -8.110718),

                NewPoint(ref nextPoint, 1.266472, -2.558403),
                NewPoint(ref nextPoint, 1.266479, -2.558407),
                NewPoint(ref nextPoint, 5.458366, -9.126755),
                NewPoint(ref nextPoint, 7.726414, -0.00006103516),
            };

            GraphicsPath theGraphicsPath = new GraphicsPath();
            // 19 points meet the 3n+1 rule with n = 6.
            theGraphicsPath.AddBeziers(bezierPoints);
            return theGraphicsPath;
        }

        /// <summary>
        /// Built the same way as the left eye, but from its own 25-point table: 3 × 8 + 1, so eight
        /// curves. The lone entry after the last blank line (11.78604, -3.810402) is index 24, the
        /// end point of the eighth curve.
        /// </summary>
        private GraphicsPath GetRightEye() {
            PointF thePoint = (PointF)_StartPoint;

            PointF nextPoint = NewPoint(ref thePoint, 123.3086, 37);
            // The two 0, 0 entries sit at index 6, the end of the second curve, and index 7, the
            // first control point of the third. They hold real positions in the sequence: removing
            // them would leave 23 points, and AddBeziers rejects that count.
            PointF[] bezierPoints =
            {
                nextPoint,

                NewPoint(ref nextPoint, 8.359741, -2.081787),
                NewPoint(ref nextPoint, 7.38945, 4.917572),

                NewPoint(ref nextPoint, 0.1057281, 2.403507),
                NewPoint(ref nextPoint, 0.1058502, 2.403519),
                NewPoint(ref nextPoint, -0.6670685, 3.153324),
                NewPoint(ref nextPoint, 0, 0),
                NewPoint(ref nextPoint, 0, 0),

                NewPoint(ref nextPoint, 2.34111, 9.124065),
                NewPoint(ref nextPoint, -4.1651, 3.894787),
                NewPoint(ref nextPoint, -4.165192, 3.894798),
                NewPoint(ref nextPoint, -2.55928, 0.801239),

                NewPoint(ref nextPoint, -2.255409, 0.3844681),
                NewPoint(ref nextPoint, -2.255188, 0.3845749),
                NewPoint(ref nextPoint, -6.696938, 0.9825668),
                NewPoint(ref nextPoint, -3.114464, -4.542435),
                NewPoint(ref nextPoint, -3.114365, -4.542469),
                NewPoint(ref nextPoint, 0.6499023, -2.998844),

                NewPoint(ref nextPoint, -0.902916, -2.460991),
                NewPoint(ref nextPoint, -0.9029312, -2.461014),
                NewPoint(ref nextPoint, -0.234787, -1.509636),
                NewPoint(ref nextPoint, 0.1555328, -2.062489),
                NewPoint(ref nextPoint, 0.1555328, -2.062492),
                NewPoint(ref nextPoint, -0.01525116, -3.811863),

                NewPoint(ref nextPoint, 11.78604, -3.810402),
            };

            GraphicsPath theGraphicsPath = new GraphicsPath();
            // 25 points, so n = 8 curves.
            theGraphicsPath.AddBeziers(bezierPoints);
			return theGraphicsPath;
		}

		/// <summary>
		/// Builds the last dark feature from 19 points, six curves. Its longest group has nine
		/// entries and starts at index 9, which ends the third curve. That group then covers all of
		/// curves four and five plus the two control points of curve six. The single final entry,
		/// 1.562683, 0.03339005 at index 18, ends curve six.
		/// </summary>
		private GraphicsPath GetNose() {
			PointF thePoint = (PointF)_StartPoint;

			PointF nextPoint = NewPoint(ref thePoint, 95.416, 51);
			PointF[] bezierPoints =
            {
                nextPoint,

                NewPoint(ref nextPoint, 1.628761, 0.05007172),
                NewPoint(ref nextPoint, 2.337036, 5.388214),

                NewPoint(ref nextPoint, 3.185204, 5.834106),
                NewPoint(ref nextPoint, 3.185295, 5.834213),
                NewPoint(ref nextPoint, 1.626205, 6.728058),

                NewPoint(ref nextPoint, -1.633202, 1.885551),
                NewPoint(ref nextPoint, -4.858307, 5.608971),
                NewPoint(ref nextPoint, -3.056725, -5.407173),

                NewPoint(ref nextPoint, -1.222427, -0.4884796),
                NewPoint(ref nextPoint, -1.222427, -0.4884796),
                NewPoint(ref nextPoint, 0.6543121, 4.90239),
                NewPoint(ref nextPoint, -7.569336, -3.222061),
                NewPoint(ref nextPoint, -4.775368, -2.032745),
                NewPoint(ref nextPoint, 4.171524, -11.49564),
                NewPoint(ref nextPoint, 1.457825, -2.618408),
                NewPoint(ref nextPoint, 1.457802, -2.618458),
                NewPoint(ref nextPoint, 3.071144, -7.893524),

                NewPoint(ref nextPoint, 1.562683, 0.03339005),
            };

            GraphicsPath theGraphicsPath = new GraphicsPath();
            // Six curves from 19 points; keep the count at 3n+1 when editing the table.
            theGraphicsPath.AddBeziers(bezierPoints);
            return theGraphicsPath;
        }
    }
}
