/*
 * Pulls an embedded raster image out of EMF+ data carried in comment buffers and keeps it in
 * LastImageData. ProcessEmfPlusComment walks the records in one buffer and passes those with
 * identifier 0x4008 to ProcessEmfPlusObject, which acts on object type 5. A single record is
 * copied at once, while a continued one starts a chunk list that later calls append to. The list,
 * the remaining byte count and the continuation flag persist between calls, so buffers must arrive
 * in file order. JoinContinuedRecords concatenates the chunks once the declared total is reached,
 * or when an unrelated record ends the run.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using DevExpress.XamlTools.Common;
using static DevExpress.XamlTools.Common.GdiWrapper;

namespace DevExpress.XamlTools.Metafile
{
    internal class EmfPlusRecordsReader : IDisposable
    {
        /// <summary>
        /// Set at the end of ProcessEmfPlusObject from the continuation bit; while true, the next
        /// type-5 object is treated as a follow-up chunk.
        /// </summary>
        bool _isPreviousEmfRecordContinued;
        uint _continuedRecordTotalSize;
        /// <summary>
        /// Declared total minus the bytes collected so far; it can go negative when the last chunk
        /// overshoots.
        /// </summary>
        int _continuedRecordSizeStillToRead;
        int _bitmapOffset;
        /// <summary>
        /// Chunks refer to the passed comment arrays without copying them; bytes are copied only
        /// inside JoinContinuedRecords.
        /// </summary>
        List<EmdPlusContinuedRecordData> _continuedRecords;
        Common.ReaderWmf.EmbeddedImageData _lastImageData;

        public Common.ReaderWmf.EmbeddedImageData LastImageData
        {
            get { return _lastImageData; }
            set { _lastImageData = value; }
        }


        /// <summary>
        /// Each record is a 16-bit identifier, 16-bit flags and a 32-bit size, with data starting 8
        /// bytes in; the loop steps forward by each record's own size.
        /// </summary>
        public void ProcessEmfPlusComment(byte[] commentData)
        {
            int commentDataOffset = 0;
            while (commentDataOffset <= commentData.Length - 4)
            {
                ushort cmtIdentifier = BitConverter.ToUInt16(commentData, commentDataOffset);
                ushort flags = BitConverter.ToUInt16(commentData, commentDataOffset + 2);
                uint size = BitConverter.ToUInt32(commentData, commentDataOffset + 4);
                if (cmtIdentifier == 0x4008)
                {
                    ProcessEmfPlusObject(flags, commentData, commentDataOffset + 8);
                }
                else if (_isPreviousEmfRecordContinued && _continuedRecords != null)
                {
                    JoinContinuedRecords();
                    _isPreviousEmfRecordContinued = false;
                }
                commentDataOffset += (int)size;
            }
        }

        /// <summary>
        /// Joins chunks in arrival order, so chunks of 100 and 50 bytes give 150 bytes. Clearing
        /// the list lets the next object start fresh.
        /// </summary>
        void JoinContinuedRecords()
        {
            int totalLength = 0;
            foreach (EmdPlusContinuedRecordData continuedRecord in _continuedRecords)
            {
                totalLength += continuedRecord.DataLength;
            }
            byte[] totalData = new byte[totalLength];
            int currentCopyOffset = 0;
            foreach (EmdPlusContinuedRecordData continuedRecord in _continuedRecords)
            {
                Array.Copy(continuedRecord.Data, continuedRecord.Offset, totalData, currentCopyOffset, continuedRecord.DataLength);
                currentCopyOffset += continuedRecord.DataLength;
            }
            if ( LastImageData != null)
                LastImageData.Data = totalData;
            _continuedRecords = null;
        }

        void ProcessEmfPlusObject(ushort flags, byte[] commentData, int recordDataOffset)
        {
            // The top flag bit marks a continued record, and bits 8 to 14 hold the object type.
            bool isContinuedRecord = (flags & 0x8000) != 0;
            ushort objectType = (ushort)((flags & 0x7f00) >> 8);
            uint dataSize = BitConverter.ToUInt32(commentData, recordDataOffset);
            if (objectType == 5)
            {
                if (isContinuedRecord)
                {
                    // A continued record carries its total size before the payload, so the fields
                    // after it sit 4 bytes further on.
                    _continuedRecordTotalSize = BitConverter.ToUInt32(commentData, recordDataOffset + 4);
                    recordDataOffset += 4;
                }
                // A follow-up chunk takes everything from byte 16 of the buffer to its end,
                // whatever the record's size field says.
                if ((isContinuedRecord || _isPreviousEmfRecordContinued) && _continuedRecords != null)
                {
                    EmdPlusContinuedRecordData cur;
                    cur = new EmdPlusContinuedRecordData();
                    cur.Data = commentData;
                    cur.Offset = 16;
                    cur.DataLength = commentData.Length - 16;
                    _continuedRecords.Add(cur);
                    _continuedRecordSizeStillToRead -= cur.DataLength;
                    if (_continuedRecordSizeStillToRead <= 0)
                    {
                        JoinContinuedRecords();
                        _isPreviousEmfRecordContinued = false;
                    }
                }
                else
                {
                    uint graphicsVersion = BitConverter.ToUInt32(commentData, recordDataOffset + 4);
                    EmfPlusImageDataType type = (EmfPlusImageDataType)BitConverter.ToUInt32(commentData, recordDataOffset + 8);
                    // Image bytes are searched for only in bitmap data whose version, masked with
                    // 0xFFFFF000, equals the constant.
                    if (type != EmfPlusImageDataType.ImageDataTypeMetafile && (graphicsVersion & 0xFFFFF000) == 0xDBC01000 && type == EmfPlusImageDataType.ImageDataTypeBitmap)
                    {
                        ImageFormat imageFormat;
                        _bitmapOffset = FindBitmap(commentData, recordDataOffset + 12, out imageFormat);
                        // FindBitmap returns -1 when no signature is found, and then nothing is
                        // stored.
                        if (_bitmapOffset > 0)
                        {
                            if (isContinuedRecord)
                            {
                                // The first chunk runs from the signature offset to the end of
                                // this buffer.
                                _continuedRecords = new List<EmdPlusContinuedRecordData>();
                                EmdPlusContinuedRecordData cur;
                                cur = new EmdPlusContinuedRecordData();
                                cur.Data = commentData;
                                cur.Offset = _bitmapOffset;
                                cur.DataLength = cur.Data.Length - _bitmapOffset;
                                _continuedRecords.Add(cur);
                                LastImageData = new Common.ReaderWmf.EmbeddedImageData();
                                LastImageData.ImageFormat = imageFormat;

                                // A declared total of 10000 with 3000 bytes in this chunk leaves
                                // 7000 to come from later buffers.
                                _continuedRecordSizeStillToRead = (int)_continuedRecordTotalSize - cur.DataLength;
                            }
                            else
                            {
                                int count;
                                // Copies the declared data size minus 12 header bytes, capped at
                                // what the buffer holds past the signature.
                                if (((dataSize - 12) > (commentData.Length - _bitmapOffset)))
                                    count = commentData.Length - _bitmapOffset;
                                else
                                    count = (int)dataSize - 12;
                                byte[] data = new byte[count];
                                Array.Copy(commentData, _bitmapOffset, data, 0, count);
                                LastImageData = new Common.ReaderWmf.EmbeddedImageData();
                                LastImageData.ImageFormat = imageFormat;
                                LastImageData.Data = data;

                            }
                        }
                    }
                }
                // If the count has already gone past zero, the flag is cleared so the next object
                // is not taken as a follow-up.
                if (isContinuedRecord && (_continuedRecordSizeStillToRead < 0))
                    _isPreviousEmfRecordContinued = false;
                else
                    _isPreviousEmfRecordContinued = isContinuedRecord;
            }
            else
            {
                // An object of any other type ends a pending continued image.
                if (_isPreviousEmfRecordContinued && _continuedRecords != null)
                {
                    JoinContinuedRecords();
                    _isPreviousEmfRecordContinued = false;
                }
            }
        }

        /// <summary>
        /// Scans in 4-byte steps for the leading bytes the code maps to PNG, JPEG, BMP, GIF and
        /// both TIFF byte orders. It returns the first match with its format, or -1 with MemoryBmp.
        /// The scan stops below offset 4000 or 30 bytes before the end, whichever is smaller, so a
        /// 100-byte buffer is checked only below 70. That margin keeps the 4-byte lookahead inside
        /// the array, and a signature off the 4-byte grid is not found.
        /// </summary>
        static int FindBitmap(byte[] data, int startOffset, out ImageFormat imageFormat)
        {
            bool validDataStarterFound = false;
            imageFormat = ImageFormat.MemoryBmp;
            int offset = startOffset;
            int maxOffset = 4000;
            if (maxOffset >= data.Length - 30)
                maxOffset = data.Length - 30;
            while (offset < maxOffset)
            {
                byte data0 = data[offset];
                if (data0 == 137 && data[offset + 1] == 80 && data[offset + 2] == 78 && data[offset + 3] == 71)
                {
                    imageFormat = ImageFormat.Png;
                    validDataStarterFound = true;
                }
                else if (data0 == 255 && data[offset + 1] == 216 && data[offset + 2] == 255)
                {
                    imageFormat = ImageFormat.Jpeg;
                    validDataStarterFound = true;
                }
                else if (data0 == (byte)'B' && data[offset + 1] == (byte)'M')
                {
                    imageFormat = ImageFormat.Bmp;
                    validDataStarterFound = true;
                }
                else if (data0 == (byte)'G' && data[offset + 1] == (byte)'I' && data[offset + 2] == (byte)'F')
                {
                    imageFormat = ImageFormat.Gif;
                    validDataStarterFound = true;
                }
                else if (data0 == (byte)'I' && data[offset + 1] == (byte)'I' && data[offset + 2] == 42 && data[offset + 3] == 0)
                {
                    imageFormat = ImageFormat.Tiff;
                    validDataStarterFound = true;
                }
                else if (data0 == (byte)'M' && data[offset + 1] == (byte)'M' && data[offset + 2] == 0 && data[offset + 3] == 42)
                {
                    imageFormat = ImageFormat.Tiff;
                    validDataStarterFound = true;
                }
                if (validDataStarterFound)
                {
                    return offset;
                }
                offset += 4;
            }
            if (validDataStarterFound)
                return offset;
            return -1;
        }
        public EmfPlusRecordsReader() { }

        #region IDisposable Members
        /// <summary>
        /// Clears the reference after disposing, so a repeated Dispose call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_lastImageData != null)
            {
                _lastImageData.Dispose();
                _lastImageData = null;
            }
        }
        #endregion
        struct EmdPlusContinuedRecordData
        {
            public byte[] Data;
            public int Offset;
            public int DataLength;
        }
    }
}
