/*
 * Small, independent methods that each run one control-flow shape: a conditional expression,
 * if/else chains, switches, nested try/catch/finally, loops, goto jumps and a Monitor lock. The
 * class has no fields, so the methods share no state and can be called in any order. Each one
 * reads only its arguments, its own locals and fixed local arrays. Results are either returned as
 * an int or written to the console.
 */
using System;
using System.Threading;

namespace TestNameSpace
{
    public class TestClass
    {
        /// <summary>
        /// Both branches of the conditional yield 42, so the result is 42 for every query, whether
        /// it is negative or not.
        /// </summary>
        public int TinyMethod1(int query)
        {
            return query < 0 ? 42 : 42;
        }

        /// <summary>
        /// Maps 1 to 1 and 2 to 2; every other value, including 0 and negatives, falls to the final
        /// else and yields 3.
        /// </summary>
        public int IfMethod1(int type)
        {
            if (type == 1)
                return 1;
            else if (type == 2)
                return 2;
            else
                return 3;
        }

        public int IfMethod2(int type1, int type2)
        {
            int d = 0;
            // The first else binds to the nearer inner if (type2 == 2), and the second else binds
            // back to the outer if. So when type1 is 1 the result is only ever 1 or 2, and the
            // type1 == type2 test is reached only when type1 is neither 1 nor 2. For example, (1,
            // 1) gives 2 rather than 4, while (3, 3) gives 4.
            if (type1 == 1)
                if (type2 == 2)
                    d = 1;
                else
                    d = 2;
            else if (type1 == 2)
                d = 3;
            else if (type1 == type2)
                d = 4;
            else
                d = 5;
            // Each branch above assigns d, so the initial 0 is never the returned value.
            return d;
        }

        public int SwitchMethod1(int type)
        {
            // Only 1 and 2 have cases; any other value leaves the switch without a match and
            // reaches the return of 3 below.
            switch (type)
            {
                case 1:
                    return 1;
                case 2:
                    return 2;
            }
            return 3;
        }

        /// <summary>
        /// Values 3, 4 and 5 of type1 share one nested switch on type2. Every branch of that nested
        /// switch returns, including its default, so those values never reach the final return. For
        /// example, (4, 2) gives 4 and (5, 9) gives 5.
        /// </summary>
        public int SwitchMethod2(int type1, int type2)
        {
            switch (type1)
            {
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                case 4:
                case 5:
                    switch (type2)
                    {
                        case 1:
                            return 3;
                        case 2:
                            return 4;
                        default:
                            return 5;
                    }
            }
            // Reached only when type1 lies outside 1 to 5, for example (7, 1) gives 6.
            return 6;
        }

        /// <summary>
        /// Three nested layers: the innermost catch handles only an IndexOutOfRangeException thrown
        /// by the "try.try" write. Any exception escaping the "try" block, including one from the
        /// innermost catch's own write, goes to the middle catch. That catch logs it and rethrows
        /// it to the caller. The outer finally prints "finally" whether the writes succeed or an
        /// exception propagates.
        /// </summary>
        public void TryMethod1()
        {
            try
            {
                try
                {
                    Console.WriteLine("try");
                    try
                    {
                        Console.WriteLine("try.try");
                    }
                    catch (IndexOutOfRangeException)
                    {
                        Console.WriteLine("catch.catch");
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine("catch");
                    // A bare throw rethrows the same exception object with its original stack
                    // trace, so after "catch" and "finally" are printed the caller still sees the
                    // failure.
                    throw;
                }
            } finally {
                Console.WriteLine("finally");
            }
        }

        /// <summary>
        /// A positive type prints "Try" 17 times, while zero or a negative type prints it 16 times.
        /// The catch block runs only if one of those writes throws, and any lines written before
        /// the throw remain on the console.
        /// </summary>
        public void TryMethod2(int type)
        {
            try
            {
                if (type > 0)
                {
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                }
                else
                {
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                    Console.WriteLine("Try");
                }
            }
            catch (Exception)
            {
                // The catch block branches on the same test as the try block: a positive type
                // prints "Catch" 16 times, otherwise it prints 18 times.
                if (type > 0)
                {
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                }
                else
                {
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");
                    Console.WriteLine("Catch");

                }
            }
        }

        /// <summary>
        /// Trace of d: the nested loops add c * i only where c &lt; i. That gives 0 for c = 0, then
        /// 14, 24, 27 and 20 for c = 1 to 4, for a total of 85.
        /// </summary>
        public void CirclesMethod1()
        {
            int d = 0;
            for (int c = 0; c < 5; c++)
                foreach (int i in new int[] { 1, 2, 3, 4, 5 })
                    if (c < i)
                        d += c * i;
            // Halving 85 with right shifts gives 42, then 21, then 10, and stops once d is no
            // longer above 10.
            while (d > 10)
                d >>= 1;
            // Guarantees d is non-zero before the doubling loop, because doubling 0 would never
            // exceed 100 and the loop would not end.
            if (d == 0)
                d = 1;
            // Doubling from 10 gives 20, 40, 80 and then 160, which is the first value above 100
            // and breaks the loop. The method returns nothing.
            while (true)
            {
                d <<= 1;
                if (d > 100)
                    break;
            }
        }

        public void CirclesMethod2()
        {
            for (int i = 10; i > 0; i--)
            {
                bool b = false;
            }
        }

        /// <summary>
        /// Scans the words in order and jumps on the first 'a' or 'o' found. Only lowercase letters
        /// match, so the leading 'P' of "Poland" does not. The 'o' at index 1 of "Poland" is
        /// reached first, jumping to L1 and returning 2. A value of 0 would be returned only if no
        /// word contained either letter.
        /// </summary>
        public int GotoMethod1()
        {
            int ret;
            foreach (string s in new string[] { "Poland", "Russia", "Greece", "Czech" })
            {
                for (int i = 0; i < s.Length; i++)
                {
                    char c = s[i];
                    switch (c)
                    {
                        case 'a':
                            goto L0;
                        case 'o':
                            goto L1;
                    }
                }
            }
            // Reached only when both loops finish without a jump; the goto L2 after each
            // assignment skips the labelled assignments that follow.
            ret = 0;
            goto L2;
        L0:
            ret = 1;
            goto L2;
        L1:
            ret = 2;
            goto L2;
        L2:
            return ret;
        }

        /// <summary>
        /// The outer loop is entered only when maxNum is -1; any other value returns at once.
        /// Inside, c and i are reset for each pass of the outer loop. A continue restarts the inner
        /// while with c unchanged, and goto START sets isOP before the next iteration. Once isOP is
        /// true the first switch is skipped and the second switch decides between START and EXIT.
        /// The endAfterKet flag is consulted only on value 62 while isOP is false, where it returns
        /// from the method instead of leaving the inner loop.
        /// </summary>
        public void GotoMethod2(int maxNum, bool endAfterKet)
        {
            while (maxNum == -1)
            {
                int c = -1;
                int i = 0;
                bool isOP = false, quote = false;
                while (true)
                {
                    if (!isOP)
                    {
                        switch (c)
                        {
                            case 34:
                                isOP = true;
                                quote = true;
                                continue;
                            case 33:
                            case 45:
                            case 47:
                                if (c == 0)
                                {
                                    goto START;
                                }
                                goto EXIT;
                            case 9:
                            case 13:
                            case 32:
                                continue;
                            case 10:
                                continue;
                            case 11:
                            case 12:
                            case 46:
                                goto START;
                            case 60:
                            case 61:
                                goto EXIT;
                            case 62:
                                if (endAfterKet)
                                    return;
                                goto EXIT;
                            case 63:
                                if (c == 0)
                                    goto START;
                                goto EXIT;
                            default:
                                goto START;
                        }
                    }
                    switch (c)
                    {
                        case 9:
                        case 13:
                        case 32:
                            if (quote)
                            {
                                goto START;
                            }
                            goto EXIT;
                        case 10:
                            if (!quote)
                            {
                                goto EXIT;
                            }
                            goto START;
                        case 11:
                        case 12:
                        case 33:
                            goto START;
                        case 34:
                            if (!quote)
                            {
                                goto START;
                            }
                            goto EXIT;
                        case 47:
                        case 60:
                        case 61:
                        case 62:
                            if (quote)
                            {
                                goto START;
                            }
                            goto EXIT;
                        default:
                            goto START;
                    }
                START:
                    isOP = true;
                }
            // EXIT sits after the inner while, so jumping here leaves only the inner loop; control
            // then returns to the outer while, which tests maxNum again.
            EXIT:
                ;
            }
        }

        /// <summary>
        /// Prints one line for each ordered pair of distinct countries, giving 4 × 3 = 12 lines.
        /// Each line holds the integer quotient of the second country's size over the first's.
        /// </summary>
        public void RealMethod1()
        {
            string[] countries = new string[] { "Poland", "Russia", "Greece", "Czech" };
            Int32 thisAlgSize = 0, denormAlgSize = 0;
            foreach (string thisCountry in countries)
            {
                int res = 0;
                switch (thisCountry)
                {
                    case "Russia":
                        thisAlgSize = 11;
                        break;
                    case "Greece":
                        thisAlgSize = 14;
                        break;
                    case "Czech":
                        thisAlgSize = 25;
                        break;
                    case "Poland":
                        thisAlgSize = 60;
                        break;
                    default:
                        // Reached only if the countries array held a name not listed in these
                        // cases.
                        throw new Exception("Unknown country name");
                }
                foreach (string denormCountry in countries)
                {
                    // Skips pairing a country with itself, so each ratio line compares two
                    // different entries.
                    if (thisCountry == denormCountry)
                    {
                        continue;
                    }
                    switch (denormCountry)
                    {
                        case "Russia":
                            denormAlgSize = 11;
                            break;
                        case "Greece":
                            denormAlgSize = 14;
                            break;
                        case "Czech":
                            denormAlgSize = 25;
                            break;
                        case "Poland":
                            denormAlgSize = 60;
                            break;
                        default:
                            throw new Exception("Unknown country name");
                    }
                    // Integer division truncates toward zero. For example, Russia against Poland
                    // gives 60 / 11 = 5, while Poland against Russia gives 11 / 60 = 0. No divisor
                    // can be zero because every listed size is positive.
                    res = denormAlgSize / thisAlgSize;
                    Console.WriteLine("{0} - {1} : {2}", thisCountry, denormCountry, res);
                }
            }
        }

        /// <summary>
        /// Monitor.Enter with a ref flag sets lockTaken to true only once the lock is acquired. The
        /// finally block therefore calls Monitor.Exit only when the lock is actually held, and Exit
        /// is never called on a lock that was not acquired. The locked object is a fresh local, so
        /// no other code can contend for it.
        /// </summary>
        public void TryFinallyMethod1()
        {
            bool lockTaken = false;
            object obj = new object();
            try
            {
                Monitor.Enter(obj, ref lockTaken);
                if (!lockTaken) Thread.MemoryBarrier();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(obj);
                }
            }
        }

        /// <summary>
        /// A null language returns 0; any other string, including an empty one, returns 1. The
        /// empty finally runs after the return value is set and does not change it.
        /// </summary>
        public int T285705(string language)
        {
            if (language == null) return 0;
            try
            {
                return 1;
            }
            finally {}
        }
    }
}
