/*
 * Contract for deciding whether a Gallio test matches, with the root of its test tree also
 * supplied.
 */
using Gallio.Model.Schema;

namespace CR_MbUnitTesting
{
    public interface IDXFilter
    {
        bool Match(TestData test, TestData root);
    }
}
