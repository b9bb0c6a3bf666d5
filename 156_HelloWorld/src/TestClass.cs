/*
 * Collects stand-alone methods that run different C# control-flow forms: nested if/else, switches
 * with grouped cases, nested try/catch/finally, while loops with bit shifts, goto jumps to labels,
 * and try/finally around Monitor.Enter. The class has no fields, so the methods share no state and
 * can be called in any order. Some return an int computed only from their arguments, while others
 * only write fixed text to the console or change locals and return nothing.
 */
using System;
namespace HelloWorld {
	public class TestClass {
		
		/// <summary>
		/// Both branches return 42, so every query, negative or not, yields 42.
		/// </summary>
		public int TinyMethod1(int query) {
			if (query < 0) return 42;
			return 42;
		}
		
		/// <summary>
		/// Maps 1 to 1 and 2 to 2; every other value, including 0 and negatives, maps to 3.
		/// </summary>
		public int IfMethod1(int type) {
			if (type == 1) return 1;
			else if (type == 2) return 2;
			else return 3;
		}
		
		/// <summary>
		/// Every branch assigns r. (1,2) gives 1, (1,x) with x not 2 gives 2, type1 of 2 gives 3
		/// whatever type2 is, an equal pair such as (5,5) gives 4, and anything else, such as
		/// (3,4), gives 5.
		/// </summary>
		public int IfMethod2(int type1, int type2) {
			int r = 0;
			if (type1 == 1) {
				if (type2 == 2) r = 1;
				else r = 2;
			} else {
				if (type1 == 2) r = 3;
				else  if (type1 == type2) r = 4;
				else r = 5;
			}
			return r;
		}
		
		/// <summary>
		/// Gives the same mapping as IfMethod1, written as a switch.
		/// </summary>
		public int SwitchMethod1(int type) {
			switch (type) {
				case 1:
				return 1;
				case 2:
				return 2;
				default:
				return 3;
			}
		}
		
		/// <summary>
		/// A type1 of 1 or 2 is returned as is. A type1 of 3, 4 or 5 goes to a nested switch on
		/// type2 that returns 3 for 1, 4 for 2 and 5 otherwise. For example, (4,2) gives 4 and
		/// (7,1) gives 6.
		/// </summary>
		public int SwitchMethod2(int type1, int type2) {
			int type = type1;
			switch (type) {
				case 1:
				return 1;
				case 2:
				return 2;
				// Stacked case labels share one body, which C# allows because no statements sit
				// between them.
				case 3: case 4: case 5:
				type = type2;
				switch (type) {
					case 1:
					return 3;
					case 2:
					return 4;
					default:
					return 5;
				}
			}
			// Reached only when type1 matches no case, since every case body returns.
			return 6;
		}
		
		/// <summary>
		/// The innermost catch handles only IndexOutOfRangeException. Any other exception reaches
		/// the middle catch, which prints catch and rethrows, and finally prints finally on every
		/// path.
		/// </summary>
		public void TryMethod1() {
			try {
				try {
					System.Console.WriteLine("try");
					try {
						System.Console.WriteLine("try.try");
					} catch (IndexOutOfRangeException) {
						System.Console.WriteLine("catch.catch");
					}
				} catch (Exception ex) {
					System.Console.WriteLine("catch");
					// A bare throw rethrows the same exception, keeping its stack trace, after
					// which the outer finally still runs.
					throw;
				}
			} finally {
				System.Console.WriteLine("finally");
			}
		}
		
		/// <summary>
		/// Prints Try 17 times when type is positive and 16 times otherwise. If an exception is
		/// caught, it prints Catch 16 or 18 times by the same test.
		/// </summary>
		public void TryMethod2(int type) {
			try {
				if (type > 0) {
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");System.Console.WriteLine("Try");
				} else {
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
					System.Console.WriteLine("Try");
				}
			} catch (Exception ex) {
				if (type > 0) {
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
				} else {
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
					System.Console.WriteLine("Catch");
				}
			}
		}
		
		public void CirclesMethod1() {
			int i = 0, j = 0;
			while (j < 5) {
				int n;
				int[] a = new int[] { 1, 2, 3, 4, 5 };
				int i2 = 0;
				while (i2 < a.Length) {
					n = a[i2];
					// Adds j*n only when n exceeds j: j=1 adds 14, j=2 adds 24, j=3 adds 27 and
					// j=4 adds 20, so i ends at 85.
					if (j < n) i += j * n;
					i2++;
				}
				j++;
			}
			while (i > 10) i=i >> 1;
			// The shift loop above halves 85 to 42, 21, then 10. A zero here would stay zero under
			// the doubling below, so it is raised to 1.
			if (i == 0) i = 1;
			// Doubles 10 to 20, 40, 80, 160 and stops at the first value above 100.
			while (true) {
				i = i << 1;
				if (i > 100) break;
				bool a = true;
			}
		}
		
		public void CirclesMethod2() {
			int i = 10;
			while (i > 0) {
				bool a = true;
				i--;
			}
		}
		
		/// <summary>
		/// Each name is scanned letter by letter and the method jumps at the first 'a' or 'o'.
		/// "Poland" has 'o' at index 1, so the call always returns 2.
		/// </summary>
		public int GotoMethod1() {
			string[] countries = { "Poland", "Russia", "Greece", "Czech"};
			int j;
			foreach (string country in countries) {
				foreach (char ch in country) {
					if (ch == 'a') goto end_a;
					else if (ch == 'o') goto end_o;
				}
			}
			// Reached only if no name holds 'a' or 'o'; execution then falls through end_a, so j
			// becomes 1 and is returned.
			j = 0;
end_a:
			j = 1;
			goto end;
end_o:
			j = 2;
end:
			return j;
		}
		
		public void GotoMethod2(int maxNum, bool endAfterKet) {
			// Any maxNum other than -1 skips the loop and returns at once.
			while (maxNum == -1) {
				int myState = -1;
				int ch = 0;
				bool wasInq = false;
				bool inq = false;
				while (true) {
					// This switch runs only while wasInq is false. Its continue restarts the inner
					// loop, goto state_end leaves it, break falls to the next switch, and case 62
					// returns only when endAfterKet is true.
					if (!wasInq) {
						switch (myState) {
							case 9:
							case 13:
							case 32:
							continue;
							case 10:
							continue;
							case 11:
							case 12:
							case 46:
							goto ch_err;
							case 33:
							if (myState == 0) {
							} else {
								goto state_end;
							};
							goto ch_err;
							case 34:
							wasInq = true;
							inq = true;
							continue;
							case 45:
							if (myState == 0) {
							} else {
								goto state_end;
							};
							goto ch_err;
							case 47:
							if (myState == 0) {
							} else {
								break;
							};
							goto ch_err;
							case 60:
							break;
							case 61:
							break;
							case 62:
							if (endAfterKet) return;
							else break;
							case 63:
							if (myState == 0) goto ch_err;
							else goto state_end;
							default:
							goto ch_err;
						};
					};
					switch (myState) {
						case 9:
						goto case_TAB;
						case 10:
						goto case_LF;
						case 11:
						goto case_VT;
						case 12:
						goto case_VT;
						case 13:
						goto case_TAB;
						case 32:
						goto case_TAB;
						case 33:
						goto case_VT;
						case 34:
						goto case_QUOT;
						
					}
					switch (myState) {
						case 60:
						if (inq) goto ch_err;
						else break;
						case 47:
						goto case_SLASH;
						case 61:
						goto case_SLASH;
						case 62:
						goto case_SLASH;
						default:
						goto default_myState;
					}
					// These labels sit directly in the loop body, so a break here ends the while
					// (true) loop and reaches state_end. The breaks inside the switches above only
					// leave the switch.
					case_TAB:
					if (inq) goto ch_err;
					break;
					case_LF:
					if (!inq) break;
					goto ch_err;
					case_VT:
					goto ch_err;
					case_QUOT:
					if (!inq) goto ch_err;
					break;
					case_SLASH:
					if (inq) goto ch_err;
					break;
					default_myState:
					goto ch_err;
					// Sets wasInq and falls to the end of the loop body, so the next pass skips
					// the first switch.
					ch_err:
					wasInq = true;
				}
				state_end: ;
			}
		}
		
		/// <summary>
		/// Prints one line for each ordered pair of distinct names, which gives twelve lines for
		/// four names; an unlisted name throws.
		/// </summary>
		public void RealMethod1() {
			string[] countries = { "Poland", "Russia", "Greece", "Czech"};
			int price1, price2;
			foreach (string country1 in countries) {
				if (country1 == "Russia") price1 = 11;
				else if (country1 == "Greece") price1 = 14;
				else if (country1 == "Czech") price1 = 25;
				else if (country1 == "Poland") price1 = 60;
				else throw new Exception("Unknown country name");
				foreach (string country2 in countries) {
					if (country1 == country2) continue;
					if (country2 == "Russia") price2 = 11;
					else if (country2 == "Greece") price2 = 14;
					else if (country2 == "Czech") price2 = 25;
					else if (country2 == "Poland") price2 = 60;
					else throw new Exception("Unknown country name");
					// Integer division truncates: Russia to Poland gives 60/11 = 5, while Poland
					// to Russia gives 11/60 = 0.
					int rating = price2 / price1;
					Console.WriteLine("{0} - {1} : {2}", country1, country2, rating);
				}
			}
		}
		
		/// <summary>
		/// MemoryBarrier runs after Enter while flag is false, and the finally calls Monitor.Exit
		/// only when flag is true.
		/// </summary>
		public void TryFinallyMethod1() {
			bool flag = false;
			object o = new object();
			try {
				System.Threading.Monitor.Enter(o);
				if (!flag) System.Threading.Thread.MemoryBarrier();
			} finally {
				if (flag) {
					System.Threading.Monitor.Exit(o);
				}
			}
		}
	}
}
