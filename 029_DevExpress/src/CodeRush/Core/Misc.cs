/*
 * Wraps a System.Text.StringBuilder in a SharedObject so that SharedStringBuilderManager can hand
 * builders out. Request calls the base Allocate and casts the result, and CreateObject supplies
 * new instances. The internal constructor leaves the buffer null until OnCreate runs. Every text
 * member forwards straight to that one inner builder, and OnRelease empties it. Disposing through
 * IDisposable calls the base Release, so a using block can wrap a requested builder.
 */
using System;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Patterns;

namespace DevExpress.CodeRush.Core
{
  public class SharedStringBuilder : SharedObject, IDisposable
  {
    /// <summary>
    /// Null from construction until OnCreate assigns it; any member called before then throws
    /// NullReferenceException.
    /// </summary>
    private System.Text.StringBuilder _StringBuilder;

    internal SharedStringBuilder() { }

    /// <summary>
    /// The args array is ignored; each call replaces the buffer with a fresh empty builder and
    /// discards any earlier one.
    /// </summary>
    protected internal override void OnCreate(object[] args)
    {
      _StringBuilder = new System.Text.StringBuilder();
    }

    /// <summary>
    /// Clear sets Length to zero, so text written by one holder is not seen by the next caller that
    /// gets this instance; a reference taken from the StringBuilder property sees the same emptied
    /// buffer.
    /// </summary>
    protected internal override void OnRelease()
    {
      _StringBuilder.Clear();
    }

    public void Append(char[] value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(object value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(ulong value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(uint value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(ushort value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(decimal value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(double value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(float value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(long value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(int value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(short value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(char value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(byte value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(sbyte value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(bool value)
    {
      _StringBuilder.Append(value);
    }

    /// <summary>
    /// startIndex and count pick a substring: Append("abcdef", 2, 3) adds "cde"; a range past the
    /// end of value throws ArgumentOutOfRangeException.
    /// </summary>
    public void Append(string value, int startIndex, int count)
    {
      _StringBuilder.Append(value, startIndex, count);
    }

    public void Append(string value)
    {
      _StringBuilder.Append(value);
    }

    public void Append(char[] value, int startIndex, int charCount)
    {
      _StringBuilder.Append(value, startIndex, charCount);
    }

    /// <summary>
    /// Appends repeatCount copies of value: Append('-', 3) adds "---", and zero adds nothing.
    /// </summary>
    public void Append(char value, int repeatCount)
    {
      _StringBuilder.Append(value, repeatCount);
    }

    public void AppendFormat(IFormatProvider provider, string format, params object[] args)
    {
      _StringBuilder.AppendFormat(provider, format, args);
    }

    public void AppendFormat(string format, params object[] args)
    {
      _StringBuilder.AppendFormat(format, args);
    }

    public void AppendFormat(string format, object arg0, object arg1, object arg2)
    {
      _StringBuilder.AppendFormat(format, arg0, arg1, arg2);
    }

    public void AppendFormat(string format, object arg0, object arg1)
    {
      _StringBuilder.AppendFormat(format, arg0, arg1);
    }

    public void AppendFormat(string format, object arg0)
    {
      _StringBuilder.AppendFormat(format, arg0);
    }

    public void EnsureCapacity(int capacity)
    {
      _StringBuilder.EnsureCapacity(capacity);
    }

    public void Insert(int index, object value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, ulong value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, uint value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, ushort value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, decimal value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, double value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, float value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, long value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, int value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, char[] value, int startIndex, int charCount)
    {
      _StringBuilder.Insert(index, value, startIndex, charCount);
    }

    public void Insert(int index, char[] value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, char value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, short value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, byte value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, sbyte value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, bool value)
    {
      _StringBuilder.Insert(index, value);
    }

    public void Insert(int index, string value)
    {
      _StringBuilder.Insert(index, value);
    }

    /// <summary>
    /// Inserts count copies of value at index: with content "xy", Insert(1, "ab", 2) gives
    /// "xababy".
    /// </summary>
    public void Insert(int index, string value, int count)
    {
      _StringBuilder.Insert(index, value, count);
    }

    /// <summary>
    /// Remove(1, 2) on "abcd" leaves "ad"; a range reaching past Length throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void Remove(int startIndex, int length)
    {
      _StringBuilder.Remove(startIndex, length);
    }

    public void Replace(char oldChar, char newChar, int startIndex, int count)
    {
      _StringBuilder.Replace(oldChar, newChar, startIndex, count);
    }

    public void Replace(char oldChar, char newChar)
    {
      _StringBuilder.Replace(oldChar, newChar);
    }

    /// <summary>
    /// Only occurrences lying wholly inside the range of count characters from startIndex are
    /// replaced; a null newValue deletes them.
    /// </summary>
    public void Replace(string oldValue, string newValue, int startIndex, int count)
    {
      _StringBuilder.Replace(oldValue, newValue, startIndex, count);
    }

    public void Replace(string oldValue, string newValue)
    {
      _StringBuilder.Replace(oldValue, newValue);
    }

    public override string ToString()
    {
      return _StringBuilder.ToString();
    }

    public int Capacity
    {
      get { return _StringBuilder.Capacity; }
      set { _StringBuilder.Capacity = value; }
    }

    /// <summary>
    /// Setting a smaller Length truncates the text; a larger one pads it with '\0' characters.
    /// </summary>
    public int Length
    {
      get { return _StringBuilder.Length; }
      set { _StringBuilder.Length = value; }
    }

    public int MaxCapacity
    {
      get { return _StringBuilder.MaxCapacity; }
    }

    /// <summary>
    /// Exposes the inner builder itself, so changes made through it show in this wrapper, and it
    /// stays tied to this instance after OnRelease clears it.
    /// </summary>
    public System.Text.StringBuilder StringBuilder
    {
      get { return _StringBuilder; }
    }

    /// <summary>
    /// Explicit implementation, so Dispose is reachable only through an IDisposable reference or a
    /// using statement; it hands the object to the base Release rather than dropping the buffer.
    /// </summary>
    void IDisposable.Dispose()
    {
      base.Release();
    }
  }

  /// <summary>
  /// Typed front for the base manager: CreateObject tells it how to build a SharedStringBuilder,
  /// and Request casts whatever Allocate returns.
  /// </summary>
  public class SharedStringBuilderManager : SharedObjectManager
  {
    protected override SharedObject CreateObject()
    {
      return new SharedStringBuilder();
    }

    public SharedStringBuilder Request()
    {
      return (SharedStringBuilder)Allocate();
    }
  }
}
