using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DevExpress.XamlTools.Metafile;
using Xunit;
using static DevExpress.XamlTools.Common.GdiWrapper;

namespace DevExpress.XamlTools.Tests {
	/// <summary>
	/// WPF's PresentationCore and the Win32 GDI that hands out metafile handles are not here, so these tests
	/// take the part below them: an enhanced metafile's bytes, walked record by record as ReaderWmf's
	/// enumeration callback does, each record read through the reader's record layouts and marshaler.
	/// </summary>
	public class MetafileRecordsTests {
		// A metafile of a line from (10,20) to (90,40) and a rectangle (5,5)-(60,45).
		static byte[] LineAndRectangle(uint polylinePointCount = 2) {
			var records = new List<byte[]>();
			records.Add(Record(RecordType.EMR_POLYLINE16, w => {
				Rect(w, 10, 20, 90, 40); w.Write(polylinePointCount);
				w.Write((short)10); w.Write((short)20); w.Write((short)90); w.Write((short)40);
			}));
			records.Add(Record(RecordType.EMR_RECTANGLE, w => Rect(w, 5, 5, 60, 45)));
			records.Add(Record(RecordType.EMR_EOF, w => { w.Write(0u); w.Write(16u); w.Write(20u); }));
			int total = 108;
			foreach (byte[] r in records) total += r.Length;
			byte[] header = Record(RecordType.EMR_HEADER, w => {
				Rect(w, 5, 5, 90, 45); Rect(w, 0, 0, 2646, 1323);
				w.Write(0x464D4520u); w.Write(0x10000u); w.Write((uint)total); w.Write((uint)records.Count + 1);
				w.Write((ushort)1); w.Write((ushort)0); w.Write(0u); w.Write(0u); w.Write(0u);
				w.Write(1920); w.Write(1080); w.Write(508); w.Write(286);
				w.Write(0u); w.Write(0u); w.Write(0u); w.Write(508000); w.Write(286000);
			});
			var all = new MemoryStream();
			all.Write(header, 0, header.Length);
			foreach (byte[] r in records) all.Write(r, 0, r.Length);
			return all.ToArray();
		}

		static byte[] Record(RecordType type, Action<BinaryWriter> body) {
			var data = new MemoryStream();
			body(new BinaryWriter(data));
			var record = new MemoryStream();
			var w = new BinaryWriter(record);
			w.Write((uint)type); w.Write((uint)data.Length + 8); w.Write(data.ToArray());
			return record.ToArray();
		}

		static void Rect(BinaryWriter w, int left, int top, int right, int bottom) {
			w.Write(left); w.Write(top); w.Write(right); w.Write(bottom);
		}

		[Fact]
		public void ReadsTheHeaderLineAndRectangleOfAMetafile() {
			byte[] bytes = LineAndRectangle();
			IntPtr metafile = Marshal.AllocHGlobal(bytes.Length);
			try {
				Marshal.Copy(bytes, 0, metafile, bytes.Length);
				var header = (ENHMETAHEADER)Marshal.PtrToStructure(metafile, typeof(ENHMETAHEADER));
				Assert.Equal(108, Marshal.SizeOf(typeof(ENHMETAHEADER)));
				Assert.Equal(0x464D4520u, header.dSignature);
				Assert.Equal((uint)bytes.Length, header.nBytes);
				Assert.Equal(2646, header.rclFrame.right);
				Assert.Equal(508, header.szlMillimeters.cx);

				var reader = new BinaryReader(new MemoryStream(bytes));
				var types = new List<uint>();
				EMRPOLYLINE16 line = default(EMRPOLYLINE16), lineFromReader = default(EMRPOLYLINE16);
				EMRELLIPSE rectangle = default(EMRELLIPSE);
				long offset = 0;
				while (offset < header.nBytes) {
					IntPtr lpEMFR = metafile + (int)offset;
					var emr = (EMR)Marshal.PtrToStructure(lpEMFR, typeof(EMR));
					types.Add(emr.iType);
					if (emr.iType == (uint)RecordType.EMR_POLYLINE16) {
						line = EMRRecordMarshaler.GetEMRPOLYLINE16(lpEMFR);
						lineFromReader = EMRRecordMarshaler.GetEMRPOLYLINE16(reader, offset);
					}
					else if (emr.iType == (uint)RecordType.EMR_RECTANGLE)
						rectangle = (EMRELLIPSE)Marshal.PtrToStructure(lpEMFR, typeof(EMRELLIPSE));
					offset += emr.nSize;
				}
				Assert.Equal(new uint[] { 1, 87, 43, 14 }, types.ToArray());
				foreach (EMRPOLYLINE16 polyline in new[] { line, lineFromReader }) {
					Assert.Equal(2u, polyline.cpts);
					Assert.Equal(new short[] { 10, 20, 90, 40 }, new[] { polyline.apts[0].x, polyline.apts[0].y, polyline.apts[1].x, polyline.apts[1].y });
					Assert.Equal(90, polyline.rclBounds.right);
				}
				Assert.Equal(new[] { 5, 5, 60, 45 }, new[] { rectangle.rclBox.left, rectangle.rclBox.top, rectangle.rclBox.right, rectangle.rclBox.bottom });
			}
			finally {
				Marshal.FreeHGlobal(metafile);
			}
		}

		[Fact]
		public void APointCountPastTheRecordIsCutToThePointsItHolds() {
			byte[] bytes = LineAndRectangle(polylinePointCount: 1000);
			IntPtr metafile = Marshal.AllocHGlobal(bytes.Length);
			try {
				Marshal.Copy(bytes, 0, metafile, bytes.Length);
				EMRPOLYLINE16 line = EMRRecordMarshaler.GetEMRPOLYLINE16(metafile + 108);
				EMRPOLYLINE16 fromReader = EMRRecordMarshaler.GetEMRPOLYLINE16(new BinaryReader(new MemoryStream(bytes)), 108);
				Assert.Equal(2, line.apts.Length);
				Assert.Equal(2, fromReader.apts.Length);
			}
			finally {
				Marshal.FreeHGlobal(metafile);
			}
		}
	}
}
