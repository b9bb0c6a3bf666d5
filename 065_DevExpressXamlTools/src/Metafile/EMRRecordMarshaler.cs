/*
 * Turns polyline-style EMF records with 16-bit or 32-bit points into managed structures, reading
 * from unmanaged memory or from a stream. Each reader takes the fixed header, then uses FitCount
 * to clamp the declared counts against the record's own nSize. It then reads the elements at fixed
 * offsets after the header, so no element is read past the end of the record.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using DevExpress.XamlTools.Common;
using static DevExpress.XamlTools.Common.GdiWrapper;

namespace DevExpress.XamlTools.Metafile
{
    class EMRRecordMarshaler
    {
        /// <summary>
        /// Reads the same layout as GetEMRPOLYLINE16 and returns the same structure type.
        /// </summary>
        public static EMRPOLYLINE16 GetEMRPOLYBEZIER16(IntPtr lpEMFR)
        {
            EMRPOLYLINE16_TEMP recordTemp = (EMRPOLYLINE16_TEMP)Marshal.PtrToStructure(lpEMFR, typeof(EMRPOLYLINE16_TEMP));
            // Points start after a 28-byte header: type, size, four bound values and the count, in
            // the order the stream overload reads them.
            uint count = FitCount(recordTemp.cpts, recordTemp.emr.nSize, 28, Marshal.SizeOf(typeof(POINTS)));

            EMRPOLYLINE16 recordNew = new EMRPOLYLINE16();
            recordNew.rclBounds = recordTemp.rclBounds;
            recordNew.cpts = count;
            recordNew.emr = recordTemp.emr;
            recordNew.apts = new POINTS[count];

            for (int i = 0; i < count; i++)
            {
                IntPtr addmem = Utils.Offset(lpEMFR, 28 + i * Marshal.SizeOf(typeof(POINTS)));
                recordNew.apts[i] = (POINTS)Marshal.PtrToStructure(addmem, typeof(POINTS));
            }

            return recordNew;
        }

        /// <summary>
        /// With nSize 40, header 28 and 4-byte items, 3 items fit, so a declared count of 10
        /// becomes 3. A record no larger than its header gives 0, and the result is never negative.
        /// </summary>
        static uint FitCount(long count, long recordSize, long headerSize, long itemSize)
        {
            long available = recordSize > headerSize ? (recordSize - headerSize) / itemSize : 0;
            return (uint)Math.Max(0, Math.Min(count, available));
        }

        public static EMRPOLYLINE16 GetEMRPOLYLINE16(BinaryReader reader, long offset)
        {
            // Seeks to an absolute position and leaves the stream just after the last point read.
            reader.BaseStream.Seek(offset, SeekOrigin.Begin);
            EMRPOLYLINE16 recordNew = new EMRPOLYLINE16();
            recordNew.emr.iType = reader.ReadUInt32();
            recordNew.emr.nSize = reader.ReadUInt32();

            recordNew.rclBounds.left = reader.ReadInt32();
            recordNew.rclBounds.top = reader.ReadInt32();
            recordNew.rclBounds.right = reader.ReadInt32();
            recordNew.rclBounds.bottom = reader.ReadInt32();

            // Allows 4 bytes per point, matching the two Int16 reads below.
            recordNew.cpts = FitCount(reader.ReadUInt32(), recordNew.emr.nSize, 28, 4);

            POINTS[] points = new POINTS[recordNew.cpts];

            for (int i = 0; i < recordNew.cpts; i++)
            {
                points[i] = new POINTS();
                points[i].x = reader.ReadInt16();
                points[i].y = reader.ReadInt16();
            }
            recordNew.apts = points;

            return recordNew;
        }

        public static EMRPOLYLINE16 GetEMRPOLYLINE16(IntPtr lpEMFR)
        {
            EMRPOLYLINE16_TEMP recordTemp = (EMRPOLYLINE16_TEMP)Marshal.PtrToStructure(lpEMFR, typeof(EMRPOLYLINE16_TEMP));
            uint count = FitCount(recordTemp.cpts, recordTemp.emr.nSize, 28, Marshal.SizeOf(typeof(POINTS)));

            EMRPOLYLINE16 recordNew = new EMRPOLYLINE16();
            recordNew.rclBounds = recordTemp.rclBounds;
            recordNew.cpts = count;
            recordNew.emr = recordTemp.emr;
            recordNew.apts = new POINTS[count];

            for (int i = 0; i < count; i++)
            {
                IntPtr addmem = Utils.Offset(lpEMFR, 28 + i * Marshal.SizeOf(typeof(POINTS)));
                recordNew.apts[i] = (POINTS)Marshal.PtrToStructure(addmem, typeof(POINTS));
            }

            return recordNew;
        }

        public static EMRPOLYPOLYLINE16 GetEMRPOLYPOLYLINE16(IntPtr lpEMFR)
        {
            EMRPOLYPOLYLINE16_TEMP recordTemp = (EMRPOLYPOLYLINE16_TEMP)Marshal.PtrToStructure(lpEMFR, typeof(EMRPOLYPOLYLINE16_TEMP));

            EMRPOLYPOLYLINE16 record_New = new EMRPOLYPOLYLINE16();
            // This header is 32 bytes, with the polygon count before the point count. The points
            // follow the per-polygon counts, so the point limit uses a header of 32 + 4 *
            // polyCount.
            uint polyCount = FitCount(recordTemp.nPolys, recordTemp.emr.nSize, 32, Marshal.SizeOf(typeof(uint)));
            uint pointCount = FitCount(recordTemp.cpts, recordTemp.emr.nSize, 32 + (long)polyCount * Marshal.SizeOf(typeof(uint)), Marshal.SizeOf(typeof(POINTS)));

            record_New.rclBounds = recordTemp.rclBounds;
            record_New.cpts = pointCount;
            record_New.emr = recordTemp.emr;
            record_New.nPolys = polyCount;
            record_New.aPolyCounts = new uint[polyCount];
            record_New.apts = new POINTS[pointCount];


            // Starts 4 below the first per-polygon count, because the loop adds 4 before each
            // read; the first count is read at offset 32.
            int iCounter = 28;

            for (int i = 0; i < polyCount; i++)
            {
                iCounter += Marshal.SizeOf(typeof(uint));
                IntPtr addmem = Utils.Offset(lpEMFR, iCounter);
                record_New.aPolyCounts[i] = (uint)Marshal.PtrToStructure(addmem, typeof(uint));
            }

            // After the loop iCounter is 28 + 4 * polyCount, and adding 4 moves it to the first
            // point.
            iCounter += 4;
            for (int i = 0; i < pointCount; i++)
            {
                IntPtr arraymem = Utils.Offset(lpEMFR, iCounter + i * Marshal.SizeOf(typeof(POINTS)));
                record_New.apts[i] = (POINTS)Marshal.PtrToStructure(arraymem, typeof(POINTS));
            }

            return record_New;
        }

        public static EMRPOLYDRAW16 GetEMRPOLYDRAW16(IntPtr lpEMFR)
        {
            EMRPOLYDRAW16_TEMP recordTemp = (EMRPOLYDRAW16_TEMP)Marshal.PtrToStructure(lpEMFR, typeof(EMRPOLYDRAW16_TEMP));

            EMRPOLYDRAW16 record_New = new EMRPOLYDRAW16();
            // Each item costs one point plus one type byte, since the type bytes follow the whole
            // point array; with 4-byte points, nSize 78 allows (78 - 28) / 5 = 10 items.
            uint count = FitCount(recordTemp.cpts, recordTemp.emr.nSize, 28, Marshal.SizeOf(typeof(POINTS)) + 1);
            record_New.rclBounds = recordTemp.rclBounds;
            record_New.cpts = count;
            record_New.emr = recordTemp.emr;
            record_New.apts = new POINTS[count];
            record_New.abTypes = new byte[count];

            for (int i = 0; i < count; i++)
            {
                IntPtr addmem = Utils.Offset(lpEMFR, 28 + i * Marshal.SizeOf(typeof(POINTS)));
                record_New.apts[i] = (POINTS)Marshal.PtrToStructure(addmem, typeof(POINTS));
            }

            // The type bytes begin right after the clamped number of points.
            record_New.abTypes = ReadBytesFromPtr(lpEMFR, 28 + (int)(count * Marshal.SizeOf(typeof(POINTS))), (int)count);
            return record_New;
        }

        public static EMRPOLYLINE GetEMRPOLYLINE(IntPtr lpEMFR)
        {
            EMRPOLYLINE_TEMP recordTemp = (EMRPOLYLINE_TEMP)Marshal.PtrToStructure(lpEMFR, typeof(EMRPOLYLINE_TEMP));
            EMRPOLYLINE recordNew = new EMRPOLYLINE();
            // Each POINTL entry takes 8 bytes.
            uint count = FitCount(recordTemp.cptl, recordTemp.emr.nSize, 28, 8);
            recordNew.rclBounds = recordTemp.rclBounds;
            recordNew.cptl = count;
            recordNew.emr = recordTemp.emr;
            recordNew.aptl = new POINTL[count];

            for (int i = 0; i < count; i++)
            {
                IntPtr addmem = Utils.Offset(lpEMFR, 28 + i * 8);
                recordNew.aptl[i] = (POINTL)Marshal.PtrToStructure(addmem, typeof(POINTL));
            }

            return recordNew;
        }

        /// <summary>
        /// Reads count bytes one at a time, starting offSet bytes past the pointer.
        /// </summary>
        static byte[] ReadBytesFromPtr(IntPtr lpEMFR, int offSet, int count)
        {
            byte[] result = new byte[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = Marshal.ReadByte(lpEMFR, i + offSet);
            }
            return result;
        }
    }
}
