// Replacement for the flow sensor's protocol library: the exception for a frame that got no answer.
using System;

namespace NTFMaster.Common
{
    /// <summary>
    /// The link to the sensor failed: the frame got no answer.
    /// </summary>
    public class NTFDataLinkException : Exception
    {
        public NTFDataLinkException(string message, Exception innerException) : base(message, innerException) { }
    }
}
