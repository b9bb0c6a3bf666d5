/*
 * Disposable access to a memory-mapped file, giving its capacity and stream views.
 */
using System;
using System.IO;

namespace CR_ContinuousTesting.Profiling
{
    public interface IMemoryMappedFileGateway : IDisposable
    {
        long Capacity { get; }
        Stream CreateViewStream(long offset, long size);
    }
}
