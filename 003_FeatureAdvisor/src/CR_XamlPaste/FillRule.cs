/*
 * Names the even-odd and nonzero rules for deciding a shape's interior.
 */
namespace CR_XamlPaste
{
    internal enum FillRule
    {
        EvenOdd,
        NonZero
    }
}
