/*
 * Ranks elements by how well and where they matched. Compare returns a positive value when item1
 * ranks higher, so an ascending sort puts the best matches last. Criteria are checked in a fixed
 * order, and the first one on which the items differ decides. A constructor flag chooses between
 * two orders for the uppercase and name match criteria. Remaining ties fall to reversed name
 * order.
 */
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.UserControls {
  public class InvariantCaseElementComparer : IComparer, IComparer<IInvariantCaseLettersElement> {
    /// <summary>
    /// True makes uppercase-based matches outrank name-prefix matches.
    /// </summary>
    bool upperCaseHasPriority;

    public InvariantCaseElementComparer()
      : this(false) {
    }

    public InvariantCaseElementComparer(bool upperCaseHasPriority) {
      this.upperCaseHasPriority = upperCaseHasPriority;
    }

    /// <summary>
    /// Returns true only when the flags differ, with result 1 if first is set and -1 if second is
    /// set. False means the caller moves on to the next criterion.
    /// </summary>
    private bool CompareBools(bool first, bool second, out int result) {
      if (first && !second) {
        result = 1;
        return true;
      }
      if (!first && second) {
        result = -1;
        return true;
      }
      result = 0;
      return false;
    }

    public int Compare(IInvariantCaseLettersElement item1, IInvariantCaseLettersElement item2) {
      // A null on either side counts as equal to anything.
      if (item1 == null || item2 == null) {
        return 0;
      }

      int result;

      // Being in the active file counts here only when the element also matched by name or by
      // uppercase letters.
      bool item1IsInActiveFile = item1.InActiveFile &&
                                 (item1.HasNameMatch || item1.HasUpperCaseMatch);

      bool item2IsInActiveFile = item2.InActiveFile &&
                                 (item2.HasNameMatch || item2.HasUpperCaseMatch);

      if (CompareBools(item1IsInActiveFile, item2IsInActiveFile, out result)) {
        return result;
      }

      bool item1IsInActiveType = item1.InActiveType &&
                                 (item1.HasNameMatch || item1.HasUpperCaseMatch);

      bool item2IsInActiveType = item2.InActiveType &&
                                 (item2.HasNameMatch || item2.HasUpperCaseMatch);

      if (CompareBools(item1IsInActiveType, item2IsInActiveType, out result)) {
        return result;
      }

      if (CompareBools(item1.HasEqualName, item2.HasEqualName, out result)) {
        return result;
      }

      // With priority, the order is exact uppercase, first uppercase letter, uppercase match, name
      // prefix, then name match; without it, name prefix and exact uppercase come first.
      if (upperCaseHasPriority) {
        if (CompareBools(item1.HasEqualUpperCase, item2.HasEqualUpperCase, out result)) {
          return result;
        }
        if (CompareBools(item1.HasEqualFirstLetterInUpperCase, item2.HasEqualFirstLetterInUpperCase, out result)) {
          return result;
        }
        if (CompareBools(item1.HasUpperCaseMatch, item2.HasUpperCaseMatch, out result)) {
          return result;
        }
        if (CompareBools(item1.NameStartsWithSameText, item2.NameStartsWithSameText, out result)) {
          return result;
        }
        if (CompareBools(item1.HasNameMatch, item2.HasNameMatch, out result)) {
          return result;
        }
      } else {
        if (CompareBools(item1.NameStartsWithSameText, item2.NameStartsWithSameText, out result)) {
          return result;
        }
        if (CompareBools(item1.HasEqualUpperCase, item2.HasEqualUpperCase, out result)) {
          return result;
        }
        if (CompareBools(item1.HasNameMatch, item2.HasNameMatch, out result)) {
          return result;
        }
        if (CompareBools(item1.HasEqualFirstLetterInUpperCase, item2.HasEqualFirstLetterInUpperCase, out result)) {
          return result;
        }
        if (CompareBools(item1.HasUpperCaseMatch, item2.HasUpperCaseMatch, out result)) {
          return result;
        }
      }

      // Plain location, with no match required, decides only after every match criterion ties.
      if (CompareBools(item1.InActiveFile, item2.InActiveFile, out result)) {
        return result;
      }

      if (CompareBools(item1.InActiveType, item2.InActiveType, out result)) {
        return result;
      }
      // The arguments are swapped, so "Alpha" ranks above "Beta": string.Compare("Beta", "Alpha")
      // is positive.
      return string.Compare(item2.Name, item1.Name, false);
    }

    public int Compare(object x, object y) {
      // Objects that do not implement the interface become null and so compare as equal.
      return Compare(x as IInvariantCaseLettersElement, y as IInvariantCaseLettersElement);
    }
  }
}
