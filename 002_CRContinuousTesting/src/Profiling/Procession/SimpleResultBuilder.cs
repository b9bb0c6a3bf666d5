/*
 * Counts how often each point ID is visited, storing one byte per ID in fixed-size blocks that are
 * appended as higher IDs appear. Counts saturate at 255, and every event other than a point visit
 * is ignored.
 */
using System.Collections.Generic;
using CR_ContinuousTesting.Core;

namespace CR_ContinuousTesting.Profiling.Procession {
    public class SimpleResultBuilder : IResultBuilder {
        List<byte[]> points;
        /// <summary>
        /// Total number of slots across all blocks, which is always a multiple of BLOCK_SIZE.
        /// </summary>
        int maxIndex;

        public SimpleResultBuilder() {
            this.points = new List<byte[]>();
            this.maxIndex = 0;
        }
        void ExpandList(int index) {
            // Adds whole blocks until the index fits, so one large ID can add several blocks at
            // once.
            while(index >= maxIndex) {
                points.Add(new byte[SimpleResult.BLOCK_SIZE]);
                maxIndex += SimpleResult.BLOCK_SIZE;
            }
        }
        void VisitPoint(int id) {
            if(id >= maxIndex)
                ExpandList(id);

            // An ID of 2 * BLOCK_SIZE + 5 maps to block 2, slot 5.
            int bufferIndex = id / SimpleResult.BLOCK_SIZE;
            int blockIndex = id % SimpleResult.BLOCK_SIZE;
            // Stops at byte.MaxValue so a count never wraps back to zero.
            if(points[bufferIndex][blockIndex] < byte.MaxValue)
                points[bufferIndex][blockIndex]++;
        }

        #region IResultBuilder Members
        public void Process(MaskedFunctionID maskedID) {
            if(maskedID.ID == 0)
                return;

            if((byte)maskedID.Mask == 0)
                VisitPoint(maskedID.ID);
        }

        public IResult GetResult() {
            return new SimpleResult(points);
        }
        #endregion
    }
}
