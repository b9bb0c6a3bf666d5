/*
 * Holds the outcome of one test (its type, name, message, exception details, result, key,
 * description, category and duration) and writes or reads it as a fixed sequence of values through
 * the base class's read and write helpers. Serialize and Deserialize must stay in step field for
 * field, since the stream carries no field names.
 */
using System;
using System.IO;

namespace CR_SlUnitTesting
{
    public class SLTestResult : SLSerializationBase
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string ExceptionType { get; set; }
        public string ExceptionMessage { get; set; }
        public string ExceptionStack { get; set; }
        public string Message { get; set; }
        public string TestResult { get; set; }
        public string NativeKey { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public double Duration { get; set; }

        /// <summary>
        /// Reads the values in exactly the order Serialize writes them, with Message third, before
        /// the exception fields, whatever the property order. Any change to one method must be made
        /// to the other, or every later field gets the wrong value.
        /// </summary>
        protected internal override void Deserialize(StreamReader reader)
        {
            Type = ReadString(reader);
            Name = ReadString(reader);
            Message = ReadString(reader);
            ExceptionType = ReadString(reader);
            ExceptionMessage = ReadString(reader);
            ExceptionStack = ReadString(reader);
            TestResult = ReadString(reader);
            NativeKey = ReadString(reader);
            Description = ReadString(reader);
            Category = ReadString(reader);
            Duration = ReadDouble(reader);
        }

        /// <summary>
        /// Writes the ten strings and then Duration as a double, which must stay last to match
        /// Deserialize.
        /// </summary>
        protected internal override void Serialize(StreamWriter writer)
        {
            WriteString(writer, Type);
            WriteString(writer, Name);
            WriteString(writer, Message);
            WriteString(writer, ExceptionType);
            WriteString(writer, ExceptionMessage);
            WriteString(writer, ExceptionStack);
            WriteString(writer, TestResult);
            WriteString(writer, NativeKey);
            WriteString(writer, Description);
            WriteString(writer, Category);
            WriteDouble(writer, Duration);
        }
    }
}
