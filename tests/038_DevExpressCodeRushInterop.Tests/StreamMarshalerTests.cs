using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using DevExpress.CodeRush.Interop;
using Xunit;

namespace DevExpress.CodeRush.Interop.Tests {
  public class StreamMarshalerTests {
    [Fact]
    public void StreamMarshalerHandsAManagedStreamToNativeCodeAndBack() {
      ICustomMarshaler marshaler = StreamMarshaler.GetInstance(null);
      var source = new MemoryStream();
      source.Write(Encoding.ASCII.GetBytes("hello stream"), 0, 12);
      System.IntPtr native = marshaler.MarshalManagedToNative(source);
      try {
        var stream = (Stream)marshaler.MarshalNativeToManaged(native);
        Assert.Equal(12, stream.Length);
        stream.Position = 6;
        var buffer = new byte[10];
        int read = stream.Read(buffer, 2, 6);
        Assert.Equal("stream", Encoding.ASCII.GetString(buffer, 2, read));
        stream.Write(new byte[] { (byte)'!' }, 0, 1);
        Assert.Equal("hello stream!", Encoding.ASCII.GetString(source.ToArray()));
      }
      finally {
        marshaler.CleanUpNativeData(native);
      }
      Assert.Null(marshaler.MarshalNativeToManaged(System.IntPtr.Zero));
    }

    [Fact]
    public void NoStreamCrossesAsANullPointerAndCleansUp() {
      ICustomMarshaler marshaler = StreamMarshaler.GetInstance(null);
      System.IntPtr native = marshaler.MarshalManagedToNative(null);
      Assert.Equal(System.IntPtr.Zero, native);
      marshaler.CleanUpNativeData(native);
    }
  }
}
