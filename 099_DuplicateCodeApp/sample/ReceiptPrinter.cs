using System;
using System.Text;

namespace Sample {
  public class ReceiptPrinter {
    public string Print(int[] values) {
      StringBuilder text = new StringBuilder();
      int total = 0;
      for (int i = 0; i < values.Length; i++) {
        total = total + values[i] * 2 - 1;
        text.Append(values[i].ToString() + ", ");
      }
      text.Append("sum " + (total * 3 + 7).ToString());
      text.AppendLine(Math.Max(total, 10).ToString() + Math.Min(total, 2).ToString());
      text.AppendLine(Math.Abs(total - 4).ToString() + Math.Sign(total + 4).ToString());
      return text.ToString().Trim() + Environment.NewLine;
    }

    public int Count(int[] values) {
      return values.Length;
    }
  }
}
