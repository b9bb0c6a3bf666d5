/*
 * Shows a borderless popup that summarises one source file: its name and extension icon in a
 * header, then six rows giving its byte size, line count, type count and the error, warning and
 * hint counts from CodeRush's cached issues. The static ShowHint and HideHint reuse one shared
 * instance, and the static properties report on that instance. Each setup runs InitHintInfo to
 * gather the metrics, then InitHintProperties to size, place, clip and shadow the form. The shadow
 * is a second FileHint built with isShadow set, so it skips every Init step. It shows only a grey,
 * semi-transparent copy of the hint's outline. FileMetric holds one row's name, its value as text
 * and an optional icon index.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Drawing.Drawing2D;
using System.Reflection;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Internal;

namespace CR_CodeIssueUI {
    #region FileHint

    /// <summary>
    /// _FileHint is the instance used by the static members; forms created directly through the
    /// public constructors are separate from it.
    /// </summary>
    class FileHint : MessageHintBase {
        const string FontHeaderName = "Arial";
        const string FontMetricName = "Arial";
        const float FontHeaderSize = 9.0f;
        const float FontMetricSize = 8.0f;
        /// <summary>
        /// Minimum width; InitHintSize widens the form when the file name needs more room.
        /// </summary>
        const int HeaderWidth = 180;
        const int HeaderHeight = 24;
        const int MetricXOffset = 16;
        const int MetricYOffset = 3;
        const int IconXOffset = 4;
        const int IconSize = 11;
        const int IconFileXOffset = 1;
        const int IconFileSize = 16;
        /// <summary>
        /// Minimum height; InitHintSize grows it when the metric rows need more room.
        /// </summary>
        const int HintHeight = 100;
        /// <summary>
        /// Side of the corner cut from the top right by InitHintShape; DrawHeaderBorder also stops
        /// the top edge at this point.
        /// </summary>
        const int CornerSize = 17;
        /// <summary>
        /// Offset of the shadow both rightward and downward from the hint.
        /// </summary>
        const int ShadowWidth = 4;
        /// <summary>
        /// Base opacity of the shadow; HintOpacity multiplies by it so the shadow fades with the
        /// hint, e.g. hint opacity 0.5 gives shadow 0.3.
        /// </summary>
        static double _ShadowOpacity = 0.6f;
        string _FileName;
        FileMetricCollection _FileMetrics;
        FileHint _HintShadow;
        bool _IsShadow;
        Point _StartPoint;
        static FileHint _FileHint;
        /// <summary>
        /// Loaded once by the first constructor and then shared by every instance, including
        /// shadows.
        /// </summary>
        static Bitmap _HeaderImage;
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Panel pnlBody;
        Color HeaderBorderColor = Color.FromArgb(100, Color.Gray);
        Color HeaderBackColor = Color.FromArgb(221, 221, 221);
        Color HeaderTextColor = Color.Gray;
        Color MetricNameColor = Color.FromArgb(170, Color.Navy);
        Color MetricValueColor = Color.Navy;

        /// <summary>
        /// Point.Empty has Y of 0, so InitHintLocation places the hint relative to the mouse
        /// cursor.
        /// </summary>
        public FileHint(SourceFile file)
            : this(file, Point.Empty) {
        }
        public FileHint(SourceFile file, Point startPoint)
            : this(file, startPoint, false) {
        }
        private FileHint(SourceFile file, Point startPoint, bool isShadow)
            : base() {
            InitializeComponent();
            if (_HeaderImage == null)
                _HeaderImage = new Bitmap(typeof(CodeSmellEnginePlugIn), "Resources.FileHintHeader240.bmp");
            // Must be set before the two Init calls, because each Init step returns early for a
            // shadow.
            IsShadow = isShadow;
            InitHintInfo(file);
            InitHintProperties(startPoint);
        }

        /// <summary>
        /// The Fill body is added before the Top header, so docking gives the header its strip
        /// first and the body fills the rest.
        /// </summary>
        private void InitializeComponent() {
            this.pnlBody = new System.Windows.Forms.Panel();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pnlBody
            // 
            this.pnlBody.BackColor = System.Drawing.Color.White;
            this.pnlBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBody.Location = new System.Drawing.Point(0, HeaderHeight);
            this.pnlBody.Name = "pnlBody";
            this.pnlBody.Size = new System.Drawing.Size(HeaderWidth, 76);
            this.pnlBody.TabIndex = 1;
            this.pnlBody.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlBody_Paint);
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.Color.White;
            this.pnlHeader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(HeaderWidth, HeaderHeight);
            this.pnlHeader.TabIndex = 0;
            this.pnlHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlHeader_Paint);
            // 
            // FileHint
            // 
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(HeaderWidth, HintHeight);
            this.Controls.Add(this.pnlBody);
            this.Controls.Add(this.pnlHeader);
            this.DisplayTime = 10000;
            this.DoubleBuffered = true;
            this.FadeIn = false;
            this.FadeOut = false;
            this.HasBorder = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FileHint";
            this.ShadowSize = 1;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FileHint_FormClosing);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs on FormClosing: detaches this form from its owner (the shadow) and closes the
        /// shadow so it doesn't stay on screen alone; for a shadow, only the owner detach applies.
        /// </summary>
        void CleanUpHint() {
            _FileName = null;
            _FileMetrics = null;
            if (Owner != null) {
                Owner.RemoveOwnedForm(this);
                Owner = null;
            }
            if (_HintShadow != null) {
                if (_HintShadow.Owner != null) {
                    _HintShadow.Owner.RemoveOwnedForm(_HintShadow);
                    _HintShadow.Owner = null;
                }
                _HintShadow.Close();
                _HintShadow = null;
            }
        }
        /// <summary>
        /// Sorts the cached issues by type; issues of any other type are not counted, and a null
        /// cache leaves all three counts at zero.
        /// </summary>
        void GetFileIssuesCount(SourceFile file, out int errors, out int warnings, out int hints) {
            errors = 0;
            warnings = 0;
            hints = 0;
            var issues = CodeRush.Issues.GetCachedCodeIssues(file);
            if (issues == null)
                return;
            foreach (CodeIssue issue in issues) {
                switch (issue.Type) {
                    case CodeIssueType.Hint:
                        hints++;
                        break;
                    case CodeIssueType.Warning:
                        warnings++;
                        break;
                    case CodeIssueType.Error:
                        errors++;
                        break;
                }
            }
        }
        /// <summary>
        /// Returns 0 when the file is null or its Name doesn't exist on disk, even if the parsed
        /// file reports lines.
        /// </summary>
        long GetFileLinesCount(SourceFile file) {
            if (file == null)
                return 0;
            if (!System.IO.File.Exists(file.Name))
                return 0;
            return file.LinesCount;
        }
        /// <summary>
        /// Any exception, such as a bad path or a missing file, makes the size 0.
        /// </summary>
        long GetFileSize(string fileName) {
            try {
                FileInfo fInfo = new FileInfo(fileName);
                return fInfo.Length;
            }
            catch {
                return 0;
            }
        }
        /// <summary>
        /// Counts the elements the enumerator yields for the Type filter.
        /// </summary>
        int GetFileTypesCount(SourceFile file) {
            int typesCount = 0;
            foreach (IElement element in SourceModelUtils.GetElementEnumerator(file, ElementFilters.Type))
                typesCount++;
            return typesCount;
        }
        /// <summary>
        /// With a positive start Y, the hint sits 4px above the start point with its left edge at
        /// the start X. Otherwise it sits 20px left of the cursor and Height+10 above it. Only
        /// overflow past the right edge is corrected: with the cursor at X 1920, working-area right
        /// 1920 and width 180, X is 1900, 1900+180 exceeds 1920, so X becomes 1719.
        /// </summary>
        void InitHintLocation(FileHint hint) {
            if (hint.IsShadow)
                return;
            Point point = Cursor.Position;
            point.Offset(-20, 0);
            Point hintLocation = point;
            if (_StartPoint.Y > 0) {
                hintLocation.Y = _StartPoint.Y - hint.Height - 4;
                hintLocation.X = _StartPoint.X;
            }
            else
                hintLocation.Offset(0, -hint.Height - 10);
            if (hintLocation.X + hint.Width > Screen.GetWorkingArea(point).Right)
                hintLocation.Offset(-(hint.Width + 1), 0);
            hint.Location = hintLocation;
        }
        /// <summary>
        /// Creates the shadow once and reuses it on later calls. Making the shadow the hint's owner
        /// keeps the hint drawn in front of its shadow.
        /// </summary>
        void InitHintShadows(FileHint hint) {
            if (hint.IsShadow)
                return;
            if (HintShadow == null) {
                HintShadow = new FileHint(null, _StartPoint, true);
                hint.Owner = HintShadow;
            }
            InitShadowProperties(hint);
            HintShadow.Show();
        }
        /// <summary>
        /// hint.Region must already be set, which InitHintProperties ensures by calling
        /// InitHintShape first. The panels are hidden so only the DarkGray back colour shows,
        /// clipped to the hint's outline.
        /// </summary>
        void InitShadowProperties(FileHint hint) {
            if (HintShadow == null)
                return;
            HintShadow.StartPosition = FormStartPosition.Manual;
            HintShadow.Location = new Point(hint.Location.X + ShadowWidth, hint.Location.Y + ShadowWidth);
            HintShadow.pnlHeader.Visible = false;
            HintShadow.pnlBody.Visible = false;
            HintShadow.Width = hint.Width;
            HintShadow.Height = hint.Height;
            HintShadow.BackColor = Color.DarkGray;
            HintShadow.Region = new Region(hint.Region.GetRegionData());
            HintShadow.Opacity = _ShadowOpacity;
        }
        /// <summary>
        /// A five-point outline with a diagonal cut at the top right; for width 180 the cut runs
        /// from (164,0) to (180,17).
        /// </summary>
        void InitHintShape(FileHint hint) {
            if (hint.IsShadow)
                return;
            GraphicsPath graphPath = new GraphicsPath();
            Point[] points = new Point[5];
            points[0] = new Point(0, 0);
            points[1] = new Point(hint.Width - CornerSize + 1, 0);
            points[2] = new Point(hint.Width, CornerSize);
            points[3] = new Point(hint.Width, hint.Height);
            points[4] = new Point(0, hint.Height);
            graphPath.AddLines(points);
            hint.Region = new Region(graphPath);
        }
        /// <summary>
        /// Width is the larger of HeaderWidth and the caption width plus 52px of margin. Height
        /// uses the first metric's text height as the row height, stepping the same way
        /// DrawMetricsInfo does. With rows 14px high and six metrics: 24 + (14+3)*6 + 3 = 129,
        /// which exceeds 100, so height is 129.
        /// </summary>
        void InitHintSize(FileHint hint) {
            if (hint.IsShadow)
                return;
            int width = HeaderWidth;
            int height = HintHeight;
            Graphics g = hint.CreateGraphics();
            using (Font font = new Font(FontHeaderName, FontHeaderSize)) {
                SizeF size = g.MeasureString(hint.FileName, font);
                int newWidth = 18 + (int)size.Width + 34;
                if (newWidth > width)
                    width = newWidth;
            }
            if (hint.FileMetrics.Count > 0) {
                string metricName = hint.FileMetrics[0].Name;
                using (Font font = new Font(FontMetricName, FontMetricSize)) {
                    SizeF size = g.MeasureString(metricName, font);
                    int newHeight = HeaderHeight + ((int)size.Height + MetricYOffset) * hint.FileMetrics.Count + MetricYOffset;
                    if (newHeight > height)
                        height = newHeight;
                }
            }
            g.Dispose();
            hint.Size = new Size(width, height);
        }
        /// <summary>
        /// Fills the header light grey, then copies the right-most HeaderHeight-square of the
        /// header bitmap to the header's right end.
        /// </summary>
        void DrawHeaderBackground(Graphics g) {
            if (_HeaderImage == null)
                return;
            int iconSize = HeaderHeight;
            using (Brush brush = new SolidBrush(Color.FromArgb(241, 241, 241)))
                g.FillRectangle(brush, pnlHeader.Bounds);
            Rectangle destRect = new Rectangle(pnlHeader.Width - iconSize, 1, iconSize, iconSize);
            Rectangle srcRect = new Rectangle(_HeaderImage.Width - iconSize, 1, iconSize, iconSize);
            g.DrawImage(_HeaderImage, destRect, srcRect, GraphicsUnit.Pixel);
        }
        /// <summary>
        /// Draws only the top and left edges; the top line ends where the clipped corner begins.
        /// </summary>
        void DrawHeaderBorder(Graphics g) {
            using (Pen borderPen = new Pen(HeaderBorderColor)) {
                int right = pnlHeader.Width - CornerSize + 1;
                int left = 0, top = 0;
                int bottom = pnlHeader.Height;
                g.DrawLine(borderPen, left, top, right, top);
                g.DrawLine(borderPen, left, top, left, bottom);
            }
        }
        void DrawHeaderCaption(Graphics g) {
            using (Font font = new Font(FontHeaderName, FontHeaderSize, FontStyle.Bold))
            using (Brush textBrush = new SolidBrush(HeaderTextColor)) {
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                sf.Trimming = StringTrimming.None;
                g.DrawString(FileName, font, textBrush, pnlHeader.ClientRectangle, sf);
                sf.Dispose();
            }
        }
        void DrawHeaderIcon(Graphics g) {
            DrawHeaderIcon(g, Path.GetExtension(FileName));
        }
        /// <summary>
        /// Looks up an embedded icon named "Resources" + extension + ".ico" in the namespace of
        /// CodeSmellEnginePlugIn, e.g. ".cs" gives "Resources.cs.ico". When none exists it retries
        /// once with ".unknown"; the inequality check stops further recursion if that icon is
        /// missing too. Exceptions are logged, not rethrown.
        /// </summary>
        void DrawHeaderIcon(Graphics g, string iconPath) {
            try {
                string defaultIconStr = string.Format("Resources{0}.ico", iconPath);
                Stream iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(CodeSmellEnginePlugIn), defaultIconStr);
                if (iconStream != null) {
                    using (Icon icon = new Icon(iconStream))
                    using (Bitmap iconBitmap = icon.ToBitmap()) {
                        Rectangle destRect = new Rectangle(IconXOffset, IconXOffset, IconFileSize, IconFileSize);
                        g.DrawImage(iconBitmap, destRect);
                    }
                    iconStream.Dispose();
                }
                else {
                    if (iconPath != ".unknown") {
                        DrawHeaderIcon(g, ".unknown");
                    }
                }
            }
            catch (Exception ex) {
                DevExpress.CodeRush.Diagnostics.General.Log.SendException(ex);
            }
        }
        /// <summary>
        /// Left, bottom and right edges only, drawn 1px inside the panel; the header sits on top,
        /// so no top edge is drawn.
        /// </summary>
        void DrawMetricsBorder(Graphics g) {
            using (Pen borderPen = new Pen(HeaderBackColor)) {
                int left = 0, top = 0;
                int right = pnlBody.Width - 1;
                int bottom = pnlBody.Height - 1;
                g.DrawLine(borderPen, left, top, left, bottom);
                g.DrawLine(borderPen, left, bottom, right, bottom);
                g.DrawLine(borderPen, right, top, right, bottom);
            }
        }
        /// <summary>
        /// Metrics built without an icon index carry -1; an image is drawn only when IssueImages
        /// reports the index exists. Drawing failures are swallowed so the remaining rows still
        /// paint.
        /// </summary>
        void DrawMetricsIcon(Graphics g, int metricYPoint, FileMetric metric) {
            if (IssueImages.ImageExists(metric.IconIndex)) {
                try {
                    Image metricIcon = IssueImages.GetIssueImage(metric.IconIndex);
                    Rectangle destRect = new Rectangle(IconXOffset, metricYPoint + IconFileXOffset, IconSize, IconSize);
                    g.DrawImage(metricIcon, destRect);
                }
                catch { }
            }
        }
        /// <summary>
        /// Each row draws "Name:" and then the value just after the measured name width. Y then
        /// advances by the measured height plus MetricYOffset, matching the height InitHintSize
        /// reserved.
        /// </summary>
        void DrawMetricsInfo(Graphics g) {
            int metricYPoint = MetricYOffset;
            using (Font font = new Font(FontMetricName, FontMetricSize, FontStyle.Italic))
            using (Brush nameBrush = new SolidBrush(MetricNameColor))
            using (Brush valueBrush = new SolidBrush(MetricValueColor)) {
                foreach (FileMetric metric in FileMetrics) {
                    string metricName = metric.Name + ":";
                    PointF metricNamePoint = new PointF(MetricXOffset, metricYPoint);
                    g.DrawString(metricName, font, nameBrush, metricNamePoint);
                    SizeF metricSize = g.MeasureString(metricName, font);
                    string metricValue = metric.Value;
                    PointF metricValuePoint = new PointF(MetricXOffset + metricSize.Width, metricYPoint);
                    g.DrawString(metricValue, font, valueBrush, metricValuePoint);
                    DrawMetricsIcon(g, metricYPoint, metric);
                    metricYPoint += (int)metricSize.Height + MetricYOffset;
                }
            }
        }
        /// <summary>
        /// For shadows or a null file it returns early, so the previous name and metrics stay. The
        /// full path is used for the file size, but only the file name is shown in the caption.
        /// </summary>
        public void InitHintInfo(SourceFile file) {
            if (IsShadow)
                return;
            if (file == null)
                return;
            string fileName = file.Name;
            FileName = Path.GetFileName(fileName);
            int errors, warnings, hints;
            GetFileIssuesCount(file, out errors, out warnings, out hints);
            FileMetricCollection metrics = new FileMetricCollection();
            metrics.Add(new FileMetric("Bytes", GetFileSize(fileName)));
            metrics.Add(new FileMetric("Lines", GetFileLinesCount(file)));
            metrics.Add(new FileMetric("Types", GetFileTypesCount(file)));
            // The third argument becomes IconIndex, which DrawMetricsIcon uses to fetch an image.
            metrics.Add(new FileMetric("Errors", errors, 78));
            metrics.Add(new FileMetric("Warnings", warnings, 80));
            metrics.Add(new FileMetric("Hints", hints, 79));
            FileMetrics = metrics;
        }
        /// <summary>
        /// Order matters: location needs the final size, and the shadow copies both the location
        /// and the region set by the shape step. Each call recomputes all of them, so the reused
        /// instance adapts to new files.
        /// </summary>
        public void InitHintProperties(Point startPoint) {
            _StartPoint = startPoint;
            InitHintSize(this);
            InitHintLocation(this);
            InitHintShape(this);
            InitHintShadows(this);
        }
        /// <summary>
        /// The first call constructs the shared hint; later calls refill and reposition it. A
        /// disposed instance makes the call return without showing anything. Setup exceptions are
        /// swallowed, and Show still runs.
        /// </summary>
        public static void ShowHint(SourceFile file, Point startPoint) {
            try {
                if (_FileHint == null)
                    _FileHint = new FileHint(file, startPoint);
                else {
                    if (_FileHint.IsDisposed || _FileHint.Disposing)
                        return;
                    _FileHint.InitHintInfo(file);
                    _FileHint.InitHintProperties(startPoint);
                }
            }
            catch {
            }
            _FileHint.Show();
        }

        /// <summary>
        /// Hides rather than closes the hint, so ShowHint can reuse it; closing would run
        /// CleanUpHint through FormClosing.
        /// </summary>
        public static void HideHint() {
            if (_FileHint != null) {
                _FileHint.Visible = false;
                if (_FileHint.HintShadow != null) {
                    _FileHint.HintShadow.Visible = false;
                }
            }
        }
        #region Propertyes

        /// <summary>
        /// Never returns null; InitHintSize and DrawMetricsInfo read it without checks.
        /// </summary>
        public FileMetricCollection FileMetrics {
            get {
                if (_FileMetrics == null) {
                    _FileMetrics = new FileMetricCollection();
                }
                return _FileMetrics;
            }
            set {
                _FileMetrics = value;
            }
        }
        /// <summary>
        /// Never returns null; an unset name reads as an empty string.
        /// </summary>
        public string FileName {
            get {
                if (_FileName == null) {
                    _FileName = string.Empty;
                }
                return _FileName;
            }
            set {
                _FileName = value;
            }
        }
        public FileHint HintShadow {
            get {
                return _HintShadow;
            }
            set {
                _HintShadow = value;
            }
        }
        public bool IsShadow {
            get {
                return _IsShadow;
            }
            set {
                _IsShadow = value;
            }
        }
        /// <summary>
        /// True only while the shared instance exists and is visible; HintBounds and HintOpacity
        /// give empty or zero results otherwise.
        /// </summary>
        public static bool IsActive {
            get {
                return _FileHint != null && _FileHint.Visible;
            }
        }
        public static Rectangle HintBounds {
            get {
                if (!IsActive)
                    return Rectangle.Empty;
                return _FileHint.Bounds;
            }
        }
        public static double HintOpacity {
            get {
                if (!IsActive)
                    return 0d;
                return _FileHint.Opacity;
            }
            // Ignored while the hint is inactive; the shadow gets the same value scaled by
            // _ShadowOpacity.
            set {
                if (!IsActive)
                    return;
                _FileHint.Opacity = value;
                if (_FileHint._HintShadow != null)
                    _FileHint._HintShadow.Opacity = value * _ShadowOpacity;
            }
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// Background first, so the caption, icon and border paint over it.
        /// </summary>
        private void pnlHeader_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
            Graphics g = e.Graphics;
            DrawHeaderBackground(g);
            DrawHeaderCaption(g);
            DrawHeaderIcon(g);
            DrawHeaderBorder(g);
        }

        private void pnlBody_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
            Graphics g = e.Graphics;
            DrawMetricsInfo(g);
            DrawMetricsBorder(g);
        }

        private void FileHint_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
            CleanUpHint();
        }
        #endregion
    }

    #endregion
    #region FileMetric

    /// <summary>
    /// Read-only after construction: a null name or value becomes an empty string, and the value is
    /// turned into text once, e.g. a long 1234 becomes "1234".
    /// </summary>
    public class FileMetric {
        string _Name;
        string _Value;
        int _IconIndex;

        public FileMetric(string name, object value)
            : this(name, value, -1) {
        }
        public FileMetric(string name, object value, int iconIndex) {
            if (name == null)
                name = string.Empty;
            if (value == null)
                value = string.Empty;
            _Name = name;
            _Value = value.ToString();
            _IconIndex = iconIndex;
        }

        #region Propertyes

        public string Name {
            get { return _Name; }
        }
        public string Value {
            get { return _Value; }
        }
        public int IconIndex {
            get { return _IconIndex; }
        }
        #endregion
    }
    #endregion
}
