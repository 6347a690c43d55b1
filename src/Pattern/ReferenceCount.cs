/*
 * Pairs a value with a count of holders that starts at 0; Acquire adds one and Release removes
 * one, throwing InvalidOperationException rather than going below 0.
 */
using System;

namespace Lanvivia.Pattern
{
    public class ReferenceCount<TData> : IReferenceCount
    {
        public TData data { get; private set; }
        public int referenceCount { get; private set; }

        public ReferenceCount(TData data)
        {
            this.data = data;
        }

        public void Acquire()
        {
            ++referenceCount;
        }

        public void Release()
        {
            if(referenceCount == 0)
            {
                throw new InvalidOperationException("Reference count is already 0, cannot release any more.");
            }

            --referenceCount;
        }
    }
}
