using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class CodeIssuesCacheManagerTests {
		/// <summary>Records that the formatter built one.</summary>
		[Serializable]
		public class ForeignValue : ISerializable {
			public static bool Built;
			public ForeignValue() { }
			protected ForeignValue(SerializationInfo info, StreamingContext context) { Built = true; }
			public void GetObjectData(SerializationInfo info, StreamingContext context) { }
		}

		[Fact]
		public void ReadingACacheBuildsNoTypeTheCacheDoesNotWrite() {
			string storage = Path.Combine(Path.GetTempPath(), "029issues-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(storage);
			try {
				using (FileStream stream = File.Create(Path.Combine(storage, "issues.dxcache"))) {
					CacheUtils.WriteCacheVersion(stream);
					new BinaryFormatter().Serialize(stream, new ForeignValue());
				}
				ForeignValue.Built = false;

				Assert.Empty(new CodeIssuesCacheManager().DeserializeCache(storage, storage, null));
				Assert.False(ForeignValue.Built);
			}
			finally {
				Directory.Delete(storage, true);
			}
		}
	}
}
