using System;

namespace DevExpress.CodeRush.Platform.CallStack {
	public static class CallStackHelper {
		/// <summary>
		/// Writes a frame as "at Type.Method(parameters)" in parts, each with its colour, followed by " in file:line N"
		/// when asked for and the frame has a file.
		/// </summary>
		public static void Generate(StackLineInfo line, Action<string, ColorElement> write, bool withLocation) {
			if (line == null || write == null)
				return;
			write("at ", ColorElement.Text);
			write(line.Method ?? string.Empty, ColorElement.Method);
			if (!withLocation || string.IsNullOrEmpty(line.FileName))
				return;
			write(" in ", ColorElement.Text);
			write(line.FileName, ColorElement.FileName);
			if (line.LineNumber.HasValue) {
				write(":line ", ColorElement.Text);
				write(line.LineNumber.Value.ToString(), ColorElement.LineNumber);
			}
		}
	}
}
