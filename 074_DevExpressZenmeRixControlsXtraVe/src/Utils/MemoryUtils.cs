/*
 * Grows an appearance array by count empty slots at its front, so existing entries start at index
 * count.
 */
using System;
using DevExpress.ZenmeRix.Controls.Utils;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils {
	public class MemoryUtils {
		public static AppearanceObject[] IncreazeFromHead(AppearanceObject[] array, int count) {
			AppearanceObject[] result = new AppearanceObject[array.Length + count];
			Array.Copy(array, 0, result, count, array.Length);
			return result;
		}
	}
}
