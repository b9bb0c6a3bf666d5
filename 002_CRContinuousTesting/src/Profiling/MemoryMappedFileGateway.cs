/*
 * Wraps a named memory-mapped file and hands out view streams over it; CreateOrOpen lets either
 * process create the map first and the other attach by the same name.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;

namespace CR_ContinuousTesting.Profiling {
    public class MemoryMappedFileGateway : IMemoryMappedFileGateway, IDisposable {
        private MemoryMappedFile file;
        public long Capacity { get; private set; }
        public MemoryMappedFileGateway(string name, long capacity) {
            this.file = MemoryMappedFile.CreateOrOpen(name, capacity);
            Capacity = capacity;
        }
        public Stream CreateViewStream(long offset, long size) {
            // After Dispose, callers get null instead of an exception.
            if(file == null) {
                return null;
            }
            return file.CreateViewStream(offset, size);
        }
        public void Dispose() {
            if(file != null) {
                file.Dispose();
                file = null;
            }
        }
    }
}
