namespace DevExpress.ZenmeRix.Common {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Array helpers that work over any IList, copying in one block when the list is an array.
	/// </summary>
	public static class ArrayEx {
		public static T[] Copy<T>(IList<T> source, int start, int count) {
			if(source == null)
				throw new ArgumentNullException("source");
			T[] result = new T[count];
			T[] array = source as T[];
			if(array != null) {
				Array.Copy(array, start, result, 0, count);
				return result;
			}
			for(int i = 0; i < count; i++)
				result[i] = source[start + i];
			return result;
		}
		/// <summary>
		/// A new array holding each item of the source cast to TOut; null for a null source.
		/// </summary>
		public static TOut[] Convert<TIn, TOut>(TIn[] source) {
			if(source == null)
				return null;
			TOut[] result = new TOut[source.Length];
			for(int i = 0; i < source.Length; i++)
				result[i] = (TOut)(object)source[i];
			return result;
		}
		/// <summary>
		/// Length of the range [offset, offset + length) once the trailing elements that match
		/// trim are cut off.
		/// </summary>
		public static int GetTrimEndLength<T>(T[] array, int offset, int length, Predicate<T> trim) {
			while(length > 0 && trim(array[offset + length - 1]))
				length--;
			return length;
		}
	}
}
