/*
 * Record type used by the storage tests: a string and an int written after the base record's
 * fields. GetSize must match exactly what WriteBytes produces, and ParseBytes reads the fields
 * back in the same order. Random makes a record with IntField from 0 to 99 and a three-letter
 * month name. CreateInstance supplies the blank object that the storage fills when reading.
 */
using System;
using System.IO;
using CR_ImportNamespace.Caching;

namespace CR_ImportNamespace.Testing.RandomAccessStorage
{
  public class TestRecord : RecordBase
  {
    public string Text;
    public int IntField;

    private static readonly System.Random sharedRandom = new System.Random();

    public override int GetSize()
    {
      // sizeof(int) is 4 bytes for IntField; the string part comes from the base helper so it
      // matches what BinaryWriter writes.
      return base.GetSize() + GetStringBufferSize(Text) + sizeof(int);
    }

    protected override void ParseBytes(BinaryReader reader)
    {
      base.ParseBytes(reader);
      Text = reader.ReadString();
      IntField = reader.ReadInt32();
    }

    protected override void WriteBytes(BinaryWriter writer)
    {
      base.WriteBytes(writer);
      // BinaryWriter.Write(string) throws on null, so Text must be set before the record is
      // written.
      writer.Write(Text);
      writer.Write(IntField);
    }

    public static TestRecord Random()
    {
      string[] months = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
      var rand = sharedRandom;
      return new TestRecord() { IntField = rand.Next(100), Text = months[rand.Next(0, months.Length)] };
    }

    public override IRecord CreateInstance()
    {
      return new TestRecord();
    }
  }  
}
