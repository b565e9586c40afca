using System;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// Carries the batch affected by a batch-related event.
    /// </summary>
    public class BatchEventArgs : EventArgs
    {
        public Batch Batch { get; set; }
    }
}
