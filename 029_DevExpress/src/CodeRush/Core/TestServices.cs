/*
 * Simulates user input for UI tests and manages the files those tests use. TestServices turns key
 * strings, where "[Name]" stands for a Keys value, into window messages or SendKeys calls, and
 * moves the cursor one pixel step at a time before sending absolute mouse button events. Its
 * runner members forward to a static engine that the loader is asked to supply on first use.
 * TestSolutionAttribute and TestSolution describe a solution stored as assembly resources: SetUp
 * unpacks it through TestUtils into a temp folder, the path properties then locate it under that
 * same folder, and TearDown deletes it.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.Core {

    /// <summary>
    /// Holds the mutable input delays and the current test per instance, while the runner engine is
    /// static and shared by every instance.
    /// </summary>
    public sealed class TestServices : Service, ITestRunnerEngine {
        /// <summary>
        /// Written only through the TestRunnerEngine setter; the getter never assigns it.
        /// </summary>
        private static ITestRunnerEngine _TestRunnerEngine;
        public const string ExtensionName = "Test";
        /// <summary>
        /// Delays are in milliseconds; the per-pixel value is a step count, not a time.
        /// </summary>
        const int DefaultMouseMoveDelay = 0;
        const int DefaultMouseMoveDelayPerPixels = 50;
        const int DefaultKeyboardDelay = 0;
        int _MouseMoveDelay = DefaultMouseMoveDelay;
        int _MouseMoveDelayPerPixels = DefaultMouseMoveDelayPerPixels;
        int _KeyboardDelay = DefaultKeyboardDelay;
        /// <summary>
        /// Set by SetRunningTest and cleared by ResetRunningTest; read through RunningTest.
        /// </summary>
        TestInfo _RunningTest;

        internal TestServices() {}
        /// <summary>
        /// When nothing is stored, the getter asks the loader to demand the "TestRunner" service
        /// and then returns whatever the setter stored meanwhile, which can still be null; an error
        /// is logged only when the demand result carries the Failed flag.
        /// </summary>
        internal static ITestRunnerEngine TestRunnerEngine {
            get {
                if (_TestRunnerEngine == null) {
                    DemandResult Result = CodeRush.LoaderEngine.DemandService("TestRunner");
                    if ((Result & DemandResult.Failed) == DemandResult.Failed)
                        DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("Attempt to demand TestRunnerEngine has failed.");
                }
                return _TestRunnerEngine;
            }
            set {
                // A non-null engine cannot replace another non-null one, but assigning null clears
                // it, so a new engine can then be set.
                if (_TestRunnerEngine != null && value != null)
                    throw new InvalidOperationException("TestRunnerEngine is already set.");
                _TestRunnerEngine = value;
            }
        }

        protected internal override string Name {
            get { return "Tests"; }
        }

        /// <summary>
        /// Maps a screen pixel to the 0 to 65535 absolute scale used with MouseEventFlags.Absolute,
        /// adding half a pixel's width to land mid-pixel. For a 1024-wide screen, x = 512 gives
        /// 65536*512/1024 = 32768, plus 64/2 = 32, so 32800.
        /// </summary>
        Point PointToNormalized (Point pt) {
            Point ptRet = pt;
            ptRet.X = (int)((65536.0 * ptRet.X / Screen.PrimaryScreen.Bounds.Width) + (65536.0 / Screen.PrimaryScreen.Bounds.Width) / 2.0);
            ptRet.Y = (int)((65536.0 * ptRet.Y / Screen.PrimaryScreen.Bounds.Height) + (65536.0 / Screen.PrimaryScreen.Bounds.Height) / 2.0);
            return ptRet;
        }
        /// <summary>
        /// True when some window lies under the point; the Mouse* methods send button events only
        /// then.
        /// </summary>
        bool CheckMouse(Point aPt) {
            IntPtr handle = NativeMethods.WindowFromPoint(aPt);
            return handle != IntPtr.Zero;
        }
        /// <summary>
        /// A listed button replaces the starting Absolute flag entirely. Any other value, such as
        /// None, an XButton or a combined Left|Right, falls to default and returns only Absolute,
        /// so no button bits are sent.
        /// </summary>
        MouseEventFlags GetMouseFlagsByMouseButtons(MouseButtons aMouseButtons, bool aDown) {
            MouseEventFlags flags = MouseEventFlags.Absolute;

            switch (aMouseButtons) {
                case MouseButtons.Left: flags = aDown ? MouseEventFlags.LeftDown : MouseEventFlags.LeftUp; break;
                case MouseButtons.Middle: flags = aDown ? MouseEventFlags.MiddleDown : MouseEventFlags.MiddleUp; break;
                case MouseButtons.Right: flags = aDown ? MouseEventFlags.RightDown : MouseEventFlags.RightUp; break;
                default: break;
            }

            return flags;
        }
        void SendKeyCore (Control aControl, char aKey) {
            if (aControl == null)
                return;
            SendKeyCore(aControl.Handle, aKey);
        }
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, SendKeys is used when the handle is the active
        /// GDI text view or the IDE window, which routes the key through the input queue. Any other
        /// window gets synchronous WM_KEYDOWN, WM_CHAR and WM_KEYUP messages. The uppercase
        /// character code serves as the key code, so 'a' sends 0x41 for down and up and 0x61 as the
        /// character.
        /// </summary>
        void SendKeyCore (IntPtr aHandle, char aKey) {
            if (aHandle == IntPtr.Zero)
                return;

            IGdiTextView activeGdiView = CodeRush.TextViews.Active as IGdiTextView;
            if (activeGdiView != null && aHandle == activeGdiView.Handle || aHandle == CodeRush.IDE.Handle)
                SendKeys.Send(aKey.ToString());
            else {
                string uppercase = new string(aKey, 1);
                uint uintvalue = uppercase.ToUpper()[0];
                NativeMethods.SendMessage((HWND)aHandle, WindowMessage.WM_KEYDOWN, 
                    new IntPtr(uintvalue), IntPtr.Zero);
                NativeMethods.SendMessage((HWND)aHandle, WindowMessage.WM_CHAR, 
                    new IntPtr(aKey), IntPtr.Zero);
                NativeMethods.SendMessage((HWND)aHandle, WindowMessage.WM_KEYUP, 
                    new IntPtr(uintvalue), IntPtr.Zero);
            }
            Delay(KeyboardDelay);
        }
        void SendStringCore (Control aControl, string aKeys) {
            if (aControl == null) {
                return;
            }
            SendStringCore(aControl.Handle, aKeys);
        }
        /// <summary>
        /// Consumes aKeys from the front until it is empty: a leading "[Name]" that HasKey
        /// recognises becomes one Keys value, and anything else is sent as a single character, so
        /// an unknown "[Foo]" is typed literally. Each plain character waits KeyboardDelay inside
        /// SendKeyCore and again in this loop.
        /// </summary>
        void SendStringCore (IntPtr aHandle, string aKeys) {
            if (aHandle == IntPtr.Zero) {
                return;
            }
            Keys key;
            // Sealed keys pressed during this string stay held until every other key has been
            // sent, and are then released in the order they were first pressed.
            ArrayList sealedKeyPressed = new ArrayList();
            while (aKeys != string.Empty) {
                if (HasKey(ref aKeys, out key))
                    InputKey(aHandle, key, sealedKeyPressed);
                else {
                    SendKeyCore(aHandle, aKeys[0]);
                    aKeys = aKeys.Remove(0, 1);
                }
                Delay(KeyboardDelay);
            }
            foreach (Keys sealedKey in sealedKeyPressed)
                UnPressedSealedKey(aHandle, sealedKey);
        }

        void InputKey(Control aControl, Keys aKey, ArrayList aSealedKeyPressed) {
            InputKey(aControl.Handle, aKey, aSealedKeyPressed);
        }
        /// <summary>
        /// Unlike SendKeyCore, this path uses PostMessage, so the call returns before the target
        /// window has handled the key. Back is posted only as WM_CHAR with its key value, while
        /// other non-sealed keys get a down and up pair.
        /// </summary>
        void InputKey(IntPtr aHandle, Keys aKey, ArrayList aSealedKeyPressed) {
            if (PressSealedKey(aHandle, aKey, aSealedKeyPressed))
                return;

            uint uintvalue = NativeMethods.GetKeyValue(aKey);
            if (Keys.Back == aKey) {
              NativeMethods.PostMessage((HWND)aHandle, 
                                        WindowMessage.WM_CHAR,
                                        new IntPtr(uintvalue), 
                                        IntPtr.Zero);
            }
            else {
              Message msg;
              msg = new Message();
              msg.HWnd = aHandle;
              msg.LParam = IntPtr.Zero;
              msg.WParam = new IntPtr(uintvalue);
              msg.Msg = (int)WindowMessage.WM_KEYDOWN;
              NativeMethods.PostMessage((HWND)aHandle, 
                                        WindowMessage.WM_KEYDOWN, 
                                        new IntPtr(uintvalue), 
                                        IntPtr.Zero);
              NativeMethods.PostMessage((HWND)aHandle, 
                                        WindowMessage.WM_KEYUP, 
                                        new IntPtr(uintvalue), 
                                        IntPtr.Zero);
            }
        }

        bool PressSealedKey(Control aControl, Keys aKey, ArrayList aSealedKeyPressed) {
            return PressSealedKey(aControl.Handle, aKey, aSealedKeyPressed);
        }
        /// <summary>
        /// Returns true for any key that NativeMethods.IsSealedKey accepts, even one already held,
        /// so a repeated "[Name]" in the same string sends no second WM_KEYDOWN. Only the first
        /// press records the key, marks it pressed and sends the down message.
        /// </summary>
        bool PressSealedKey(IntPtr aHandle, Keys aKey, ArrayList aSealedKeyPressed) {
            if (NativeMethods.IsSealedKey(aKey)) {
                if (aSealedKeyPressed.IndexOf(aKey) < 0) {
                    aSealedKeyPressed.Add(aKey);
                    uint uintvalue = NativeMethods.GetKeyValue(aKey);
                    NativeMethods.SetKeyPressed(aKey, true);
                    NativeMethods.SendMessage((HWND)aHandle, WindowMessage.WM_KEYDOWN, 
                        new IntPtr(uintvalue), IntPtr.Zero);
                }
                return true;
            }
            return false;
        }
        void UnPressedSealedKey(Control aControl, Keys aKey) {
            UnPressedSealedKey(aControl.Handle, aKey);
        }
        /// <summary>
        /// Clears the pressed mark first, then sends WM_KEYUP synchronously to the same window that
        /// got the down message.
        /// </summary>
        void UnPressedSealedKey(IntPtr aHandle, Keys aKey) {
            uint uintvalue = NativeMethods.GetKeyValue(aKey);
            NativeMethods.SetKeyPressed(aKey, false);
            NativeMethods.SendMessage((HWND)aHandle, WindowMessage.WM_KEYUP, 
                new IntPtr(uintvalue), IntPtr.Zero);
        }

        /// <summary>
        /// Recognises a bracketed key name only at the very start of aKeys. It returns false for a
        /// missing ']', an empty name such as "[]", or a name matching no Keys member, and leaves
        /// aKeys untouched. aKey is then Keys.A and must be ignored.
        /// </summary>
        bool HasKey (ref string aKeys, out Keys aKey) {
            aKey = Keys.A;
            if (aKeys == string.Empty || aKeys[0] != '[')
                return false;
            int posCloseSqareBrackets = aKeys.IndexOf(']');
            int posOpenSqareBrackets = aKeys.IndexOf('[');
            if (posCloseSqareBrackets < 0 || posOpenSqareBrackets > 0 && posCloseSqareBrackets < posOpenSqareBrackets)
                return false;

            // The name runs from just after '[' to just before the first ']', so "[Enter]x" yields
            // "Enter".
            string keyName = aKeys.Substring(1, posCloseSqareBrackets - 1);
            if (keyName == string.Empty)
                return false;
            // Compares names case-insensitively. On a match it strips the prefix through ']', so
            // "[enter]x" yields Keys.Enter and leaves "x".
            foreach (string name in Enum.GetNames(typeof(Keys))) {
                if (name.ToUpper() == keyName.ToUpper()) {
                    aKey = (Keys)Enum.Parse(typeof(Keys), name);
                    aKeys = aKeys.Remove(0, posCloseSqareBrackets + 1);
                    return true;
                }
            }
            return false;
        }
        #region ITestRunnerEngine implementation
        /// <summary>
        /// Flushing makes the keys queued through SendKeys get processed before the call returns;
        /// the null check also covers this overload's own use of aControl.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void SendKey (Control aControl, char aKey) {
            if (aControl == null)
                return;
            SendKeyCore(aControl, aKey);
            SendKeys.Flush();
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void SendKey (IntPtr aHandle, char aKey) {
            if (aHandle == IntPtr.Zero)
                return;
            SendKeyCore(aHandle, aKey);
            SendKeys.Flush();
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void SendString (Control aControl, string aKeys) {
            if (aControl == null)
                return;
            SendStringCore(aControl, aKeys);
            SendKeys.Flush();
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void SendString (IntPtr aHandle, string aKeys) {
            if (aHandle == IntPtr.Zero)
                return;
            SendStringCore(aHandle, aKeys);
            SendKeys.Flush();
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MoveMousePointTo(Control aControl, Point aPt) {
            Point ptReal = aControl == null ? aPt : aControl.PointToScreen(aPt);
            MoveMousePointTo(ptReal);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MoveMousePointTo (Point aPt) {
            int numberPixels = 0;
            int lastX = 1, lastY = 1;
            while (!Cursor.Position.Equals(aPt)) {
                Point currentPos = Cursor.Position;
                int directionX = currentPos.X - aPt.X;
                int directionY = currentPos.Y - aPt.Y;
                // The ratio between the two remaining distances, set to 1.0 when the divisor is
                // zero. An axis steps once that ratio times its wait counter exceeds 1.
                double angle = directionY != 0 ? Math.Abs((double)directionX / (double)directionY) : 1.0;
                double reversAngle = directionX != 0 ? Math.Abs((double)directionY / (double)directionX) : 1.0;
                // The short-circuit leaves lastX unchanged once X has arrived. An exact diagonal
                // has ratio 1, so neither axis moves on the first pass, and both move on the next.
                if (currentPos.X == aPt.X || angle * lastX++ <= 1.0)
                    directionX = 0;
                else {
                    directionX = currentPos.X < aPt.X ? 1 : -1;
                    lastX = 1;
                }
                if (currentPos.Y == aPt.Y || reversAngle * lastY++ <= 1.0)
                    directionY = 0;
                else {
                    directionY = currentPos.Y < aPt.Y ? 1 : -1;
                    lastY = 1;
                }
                currentPos.X += directionX;
                currentPos.Y += directionY;
                // Setting Cursor.Position places the cursor, and the absolute Move event sent just
                // after makes the same point arrive as mouse input.
                Cursor.Position = currentPos;

                int normalizedX = (int)((65536.0 * currentPos.X / Screen.PrimaryScreen.Bounds.Width) + (65536.0 / Screen.PrimaryScreen.Bounds.Width) / 2.0);
                int normalizedY = (int)((65536.0 * currentPos.Y / Screen.PrimaryScreen.Bounds.Height) + (65536.0 / Screen.PrimaryScreen.Bounds.Height) / 2.0);

                NativeMethods.MouseEvent(MouseEventFlags.Absolute | MouseEventFlags.Move, normalizedX, normalizedY, 0, IntPtr.Zero);
                // The post-increment compares the old count, so with the default of 50 the sleep
                // happens every 51 steps. A MouseMoveDelay of 0 still calls Sleep(0).
                if (numberPixels++ == MouseMoveDelayPerPixels) {
                    Delay(MouseMoveDelay);
                    numberPixels = 0;
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseClick () {
          MouseClick(System.Windows.Forms.MouseButtons.Left);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseClick(MouseButtons aMouseButtons) {
            MouseClick(Cursor.Position, aMouseButtons);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseClick (Control aControl, Point aPt) {
            MouseClick(aControl, aPt, System.Windows.Forms.MouseButtons.Left);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseClick(Control aControl, Point aPt, MouseButtons aMouseButtons) {
            Point ptReal = aControl == null ? aPt : aControl.PointToScreen(aPt);
            MouseClick(ptReal, aMouseButtons);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseClick (Point aPt) {
          MouseClick(aPt, System.Windows.Forms.MouseButtons.Left);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseClick (Point aPt, MouseButtons aMouseButtons) {
            MoveMousePointTo(aPt);
            if (CheckMouse(aPt)) {
                Point normalizedPt = PointToNormalized(aPt);
                NativeMethods.MouseEvent(GetMouseFlagsByMouseButtons(aMouseButtons, true), normalizedPt.X,
                    normalizedPt.Y, 0, IntPtr.Zero);
                NativeMethods.MouseEvent(GetMouseFlagsByMouseButtons(aMouseButtons, false), normalizedPt.X,
                    normalizedPt.Y, 0, IntPtr.Zero);
            }
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseDown () {
            MouseDown(System.Windows.Forms.MouseButtons.Left);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseDown(MouseButtons aMouseButtons) {
            MouseDown(Cursor.Position, aMouseButtons);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseDown (Control aControl, Point aPt) {
            MouseDown(aControl, aPt, MouseButtons.Left);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseDown(Control aControl, Point aPt, MouseButtons aMouseButtons) {
            Point ptReal = aControl == null ? aPt : aControl.PointToScreen(aPt);
            MouseDown(ptReal, aMouseButtons);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseDown (Point aPt) {
            MouseDown(aPt, MouseButtons.Left);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseDown (Point aPt, MouseButtons aMouseButtons) {
            // Sends only the press, so the button stays down until a matching MouseUp, which
            // allows drags built from MouseDown, MoveMousePointTo and MouseUp.
            MoveMousePointTo(aPt);
            if (CheckMouse(aPt)) {
                Point normalizedPt = PointToNormalized(aPt);
                NativeMethods.MouseEvent(GetMouseFlagsByMouseButtons(aMouseButtons, true), normalizedPt.X,
                    normalizedPt.Y, 0, IntPtr.Zero);
            }
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseUp () {
            MouseUp(MouseButtons.Left);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseUp(MouseButtons aMouseButtons) {
            MouseUp(Cursor.Position, aMouseButtons);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseUp (Control aControl, Point aPt) {
            MouseUp(aControl, aPt, MouseButtons.Left);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseUp(Control aControl, Point aPt, MouseButtons aMouseButtons) {
            Point ptReal = aControl == null ? aPt : aControl.PointToScreen(aPt);
            MouseUp(ptReal, aMouseButtons);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseUp (Point aPt) {
            MouseUp(aPt, MouseButtons.Left);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseUp (Point aPt, MouseButtons aMouseButtons) {
            MoveMousePointTo(aPt);
            if (CheckMouse(aPt)) {
                Point normalizedPt = PointToNormalized(aPt);
                NativeMethods.MouseEvent(GetMouseFlagsByMouseButtons(aMouseButtons, false), normalizedPt.X,
                    normalizedPt.Y, 0, IntPtr.Zero);
            }
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseDblClick () {
            MouseDblClick(MouseButtons.Left);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseDblClick(MouseButtons aMouseButtons) {
            MouseDblClick(Cursor.Position, aMouseButtons);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseDblClick (Control aControl, Point aPt) {
            MouseDblClick(aControl, aPt, MouseButtons.Left);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseDblClick(Control aControl, Point aPt, MouseButtons aMouseButtons) {
            Point ptReal = aControl == null ? aPt : aControl.PointToScreen(aPt);
            MouseDblClick(ptReal, aMouseButtons);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseDblClick (Point aPt) {
            MouseDblClick(aPt, MouseButtons.Left);
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void MouseDblClick (Point aPt, MouseButtons aMouseButtons) {
            // Two press and release pairs are sent back to back with no pause between them.
            MoveMousePointTo(aPt);
            if (CheckMouse(aPt)) {
                Point normalizedPt = PointToNormalized(aPt);
                NativeMethods.MouseEvent(GetMouseFlagsByMouseButtons(aMouseButtons, true), normalizedPt.X,
                    normalizedPt.Y, 0, IntPtr.Zero);
                NativeMethods.MouseEvent(GetMouseFlagsByMouseButtons(aMouseButtons, false), normalizedPt.X,
                    normalizedPt.Y, 0, IntPtr.Zero);
                NativeMethods.MouseEvent(GetMouseFlagsByMouseButtons(aMouseButtons, true), normalizedPt.X,
                    normalizedPt.Y, 0, IntPtr.Zero);
                NativeMethods.MouseEvent(GetMouseFlagsByMouseButtons(aMouseButtons, false), normalizedPt.X,
                    normalizedPt.Y, 0, IntPtr.Zero);
            }
        }
        [EditorBrowsable(EditorBrowsableState.Always)]
        public void Delay (int aMillisecs) {
            Thread.Sleep(aMillisecs);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetRunningTest(TestInfo testInfo) {
            if (testInfo == null) {
                throw new ArgumentNullException("testInfo");
            }
            _RunningTest = testInfo;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetRunningTest() {
            _RunningTest = null;
        }
        /// <summary>
        /// The resource name is manifestPath, a dot added unless it already ends with one, then
        /// fileName. For example, "TestFiles.Cs" and "A.cs" read the resource "TestFiles.Cs.A.cs"
        /// and write path\A.cs. The content is read as text and written with File.CreateText, which
        /// replaces an existing file.
        /// </summary>
        public void ExtractTestFile(Assembly assembly, string path, string manifestPath, string fileName) {
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            if (CodeRush.StrUtil.IsNullOrEmpty(path)) {
                throw new ArgumentException("Argument cannot be null or empty.", "path");
            }
            if (CodeRush.StrUtil.IsNullOrEmpty(manifestPath)) {
                throw new ArgumentException("Argument cannot be null or empty.", "manifestPath");
            }
            if (CodeRush.StrUtil.IsNullOrEmpty(fileName)) {
                throw new ArgumentException("Argument cannot be null or empty.", "fileName");
            }
            string resourcePath = manifestPath;
            if (!resourcePath.EndsWith(".")) {
                resourcePath += ".";
            }
            resourcePath += fileName;

            string fullPath = Path.Combine(path, fileName);
            using (Stream stream = assembly.GetManifestResourceStream(resourcePath)) {
                if (stream == null) {
                    // Stops before the target file is created, so a wrong resource name leaves no
                    // empty file.
                    throw new Exception("Manifest resource is not found: " + resourcePath);
                }

                using (StreamReader reader = new StreamReader(stream)) {
                    using (StreamWriter writer = File.CreateText(fullPath)) {
                        writer.Write(reader.ReadToEnd());
                        writer.Flush();
                    }
                }
            }
        }
        public void DeleteTestFile(string path, string fileName) {
            string fullPath = Path.Combine(path, fileName);
            DeleteTestFile(fullPath);
        }
        /// <summary>
        /// A missing file is ignored rather than reported.
        /// </summary>
        public void DeleteTestFile(string fullPath) {
            if (File.Exists(fullPath)) {
                File.Delete(fullPath);
            }
        }
        /// <summary>
        /// Returns null when the file does not exist or when the parsed node is not a SourceFile.
        /// Otherwise the file is activated in the IDE before its text document and parsed file node
        /// are fetched.
        /// </summary>
        public SourceFile OpenTestFile(string testFile) {
            if (!File.Exists(testFile)) {
                return null;
            }
            LanguageElement node = null;
            CodeRush.File.Activate(testFile);
            TextDocument document = CodeRush.Documents.GetTextDocument(testFile);
            node = CodeRush.Source.GetFileNode(document);
            return node as SourceFile;
        }
        #endregion
        #region ITestRunnerEngine Members
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool StartRunner(string provider, string test, out long memoryGC, out string log) {
            memoryGC = 0;
            log = string.Empty;

            if (TestRunnerEngine == null) {
                return false;
            }
            return TestRunnerEngine.StartRunner(provider, test, out memoryGC, out log);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Core.Testing.TestReportItemCollection GetAllTests() {
            if (TestRunnerEngine == null) {
                return new Core.Testing.TestReportItemCollection();
            }
            return TestRunnerEngine.GetAllTests();
        }
        #endregion

      /// <summary>
      /// Builds a new array on each call from the plug-in extensions registered under
      /// ExtensionName. Every extension must be a TestProviderBase or the copy throws.
      /// </summary>
      public TestProviderBase[] Providers {
        get {
          PlugInExtension[] extensions = CodeRush.PlugInExtensions[ExtensionName];
          TestProviderBase[] result = new TestProviderBase[extensions.Length];
          extensions.CopyTo(result, 0);
          return result;
        }
      }
      public TestInfo RunningTest {
        get { return _RunningTest; }
      }
      [EditorBrowsable(EditorBrowsableState.Always)]
      public int MouseMoveDelay {
        get { return _MouseMoveDelay; }
        set { _MouseMoveDelay = value; }
      }
      [EditorBrowsable(EditorBrowsableState.Always)]
      public int MouseMoveDelayPerPixels {
        get { return _MouseMoveDelayPerPixels; }
        set { _MouseMoveDelayPerPixels = value; }
      }
      [EditorBrowsable(EditorBrowsableState.Always)]
      public int KeyboardDelay {
        get { return _KeyboardDelay; }
        set { _KeyboardDelay = value; }
      }
    }

    /// <summary>
    /// Applied to test methods; TestSolution.FromAttribute turns it into a TestSolution.
    /// UseVSVersionSubFolder can be set only as a named argument, and null Extensions selects
    /// TestSolution.DefaultExtensions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class TestSolutionAttribute : System.Attribute {
        public string Location;
        public string FileName;
        public string[] Extensions = null;
        public bool UseVSVersionSubFolder = false;
        public TestSolutionAttribute(string location, string fileName) : this(location, fileName, null) { }
        public TestSolutionAttribute(string location, string fileName, string[] extensions) {
            Location = location;
            FileName = fileName;
            Extensions = extensions;
        }
    }

    public class TestSolution {
        /// <summary>
        /// A single shared array used by every TestSolution built without its own list, so changing
        /// an element affects all of them.
        /// </summary>
        public static string[] DefaultExtensions = new string[] { 
            ".xaml.cs", ".asax.cs", ".Designer.cs", ".Designer.vb",
            ".Release.config", ".Debug.config",
            ".cs", ".sln", ".csproj", ".vb", ".vbproj",
			".txt", ".bmp", ".ico", ".png", ".resx", ".cur", ".resources", ".settings", ".xml", ".zip", ".css",
            ".aspx", ".ascx", ".Master", ".config", ".Debug" , ".Release", ".asax", ".designer", 
            ".cshtml", ".vbhtml",
            ".js", ".html", ".xaml", ".myapp" 
        };
        public string[] Extensions;
        /// <summary>
        /// A dotted resource location whose first segment also names the root folder that TearDown
        /// deletes.
        /// </summary>
        public string Location = "TestFiles.TestSolution";
        public string FileName = "TestSolution.sln";
        private string _TempPath;
        private bool _UseFileNameToExtract = false;

        public TestSolution(string location, string fileName) : this(location, fileName, DefaultExtensions) { }
        public TestSolution(string location, string fileName, bool useVSVersionSubFolder) : this(location, fileName, DefaultExtensions, useVSVersionSubFolder) { }
        public TestSolution(string location, string fileName, string[] extensions) : this(location, fileName, extensions, false) { }
        /// <summary>
        /// With useVSVersionSubFolder, a dot and CodeRush.VSSettings.VisualStudioVersion are
        /// appended to Location, so the version becomes its last segment.
        /// </summary>
        public TestSolution(string location, string fileName, string[] extensions, bool useVSVersionSubFolder) {
            Location = location;
            Location += useVSVersionSubFolder ? "." + CodeRush.VSSettings.VisualStudioVersion : String.Empty;
            FileName = fileName;
            Extensions = extensions;
        }

        /// <summary>
        /// Returns null for a null attribute, and uses DefaultExtensions when the attribute gives
        /// none.
        /// </summary>
        public static TestSolution FromAttribute(TestSolutionAttribute attribute) {
            if (attribute != null) {
                if (attribute.Extensions != null)
                    return new TestSolution(attribute.Location, attribute.FileName, attribute.Extensions, attribute.UseVSVersionSubFolder);
                else
                    return new TestSolution(attribute.Location, attribute.FileName, attribute.UseVSVersionSubFolder);
            }
            return null;
        }

        /// <summary>
        /// The folder passed to SetUp, or the system temp folder when SetUp got null or has not run
        /// yet.
        /// </summary>
        public string GetTempPath() {
            if (_TempPath != null)
                return _TempPath;
            return Path.GetTempPath();
        }

        /// <summary>
        /// Takes the text before the first dot, so "TestFiles.TestSolution" gives temp\TestFiles. A
        /// Location with no dot is used whole, and one starting with a dot gives an empty name,
        /// leaving the temp folder itself.
        /// </summary>
        public string RootFolderPath {
            get {
                int firstDotIndex = Location.IndexOf(".");
                string rootDirectory = string.Empty;
                if (firstDotIndex < 0)
                    rootDirectory = Location;
                else if (firstDotIndex > 0)
                    rootDirectory = Location.Substring(0, firstDotIndex);
                return Path.Combine(GetTempPath(), rootDirectory);
            }
        }
        public string FolderPath {
            get {
                // Relies on whatever relative path TestUtils.GetResourcePath derives from
                // Location, placed under the same temp folder.
                string path = TestUtils.GetResourcePath(Location);
                return Path.Combine(GetTempPath(), path);
            }
        }
        public string FilePath {
            get { return Path.Combine(FolderPath, FileName); }
        }
        public bool Exists {
            get{ return File.Exists(FilePath); }
        }

        public bool UseFileNameToExtract {
            get { return _UseFileNameToExtract; }
            set { _UseFileNameToExtract = value; }
        }

        public void SetUp(Assembly assembly) {
            SetUp(assembly, null);
        }

        /// <summary>
        /// The temp folder is stored before extraction, so FolderPath, FilePath, Exists and
        /// RootFolderPath later point at the extracted copy. With UseFileNameToExtract set,
        /// FileName is passed to TestUtils as well.
        /// </summary>
        public void SetUp(Assembly assembly, string temp) {
            _TempPath = temp;
            if (!UseFileNameToExtract)
                TestUtils.PrepareTestSolution(assembly, Location, Extensions, _TempPath);
            else
                TestUtils.PrepareTestSolution(assembly, Location, Extensions, _TempPath, FileName);
        }

        public void TearDown() {
            // Deletes the whole root folder, not only FolderPath. Any exception is logged instead
            // of thrown, so a failed cleanup does not fail the test.
            try { TestUtils.DeleteTestSolution(RootFolderPath); } catch (Exception exception) { DevExpress.CodeRush.Diagnostics.General.Log.SendException(exception); }
        }
    }

}
