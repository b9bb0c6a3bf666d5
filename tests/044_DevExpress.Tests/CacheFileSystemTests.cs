using System;
using System.IO;
using System.Text;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class CacheFileSystemTests : IDisposable
	{
		readonly string _Folder = Path.Combine(Path.GetTempPath(), "Cache" + Guid.NewGuid().ToString("N"));

		public CacheFileSystemTests()
		{
			Directory.CreateDirectory(_Folder);
		}

		public void Dispose()
		{
			Directory.Delete(_Folder, true);
		}

		[Fact]
		public void EntryStoredByAnEarlierRun_IsReadBack()
		{
			// The files as any run stores the entry "a.cs" holding "Total": the index has the version,
			// the free-cluster record and the entry's record (name hash, size, first cluster); the
			// data has one cluster of 508 bytes and the offset -1 that ends the chain.
			string index = Path.Combine(_Folder, "cache.idx");
			string data = Path.Combine(_Folder, "cache.dat");
			using (BinaryWriter writer = new BinaryWriter(File.Create(index)))
			{
				writer.Write(CacheUtils.INT_CacheVersion);
				writer.Write(unchecked((int)0xc5929e8f)); writer.Write(0); writer.Write(-1);  // FREE_CLUSTERS
				writer.Write(unchecked((int)0x8b55b584)); writer.Write(5); writer.Write(0);   // a.cs
			}
			using (BinaryWriter writer = new BinaryWriter(File.Create(data)))
			{
				writer.Write(Encoding.ASCII.GetBytes("Total"));
				writer.Write(new byte[508 - 5]);
				writer.Write(-1);
			}

			CacheFileSystem cache = new CacheFileSystem(data, index);
			try
			{
				Stream entry = cache.Read("a.cs");

				Assert.NotNull(entry);
				Assert.Equal("Total", new StreamReader(entry, Encoding.ASCII).ReadToEnd());
			}
			finally
			{
				cache.Close();
			}
		}
	}
}
