/*
 * Flag set where All (3) combines Silent (1) and Prompt (2), and None equals Empty.
 */
using System;
using System.Windows.Forms;

namespace CybeNia {
   [Flags]
   public enum ReplacementSet {
      Empty = 0,
      Silent = 1,
      Prompt = 2,
      All = 3,
      None = Empty
   }
}
