using System;
using ChuckCore.Model.Interfaces;

namespace ChuckCore.Perform
{
    /// <summary>
    /// Contains info about deleted state content.
    /// </summary>
    public class TracesDeletedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the deleted state.
        /// </summary>
        /// <value>The deleted state.</value>
        public IDeletableState DeletedState { get; private set; }

        /// <summary>
        /// Gets the current offset.
        /// </summary>
        /// <value>The current offset.</value>
        public long CurrentOffset { get; private set; }
        /// <summary>
        /// Gets the percent done.
        /// </summary>
        /// <value>The percent done.</value>
        public int PercentDone { get; private set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="TracesDeletedEventArgs"/> class.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="currentOffset">The current offset.</param>
        /// <param name="percentDone">The percent done.</param>
        internal TracesDeletedEventArgs(IDeletableState state, int percentDone, long currentOffset)
        {
            // Internal, so only this assembly creates these. The parameter order is percentDone
            // before currentOffset, the reverse of the property order. An int offset passed in the
            // wrong slot still compiles.
            this.DeletedState = state;
            this.PercentDone = percentDone;
            this.CurrentOffset = currentOffset;
        }
    }
}
