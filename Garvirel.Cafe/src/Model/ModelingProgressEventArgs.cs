using System;

namespace Garvirel.Cafe.Model
{
    /// <summary>
    /// Modeling progress event argument.
    /// </summary>
    [Serializable]
    public class ModelingProgressEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// Initializes an instnace of the ModelingProgressEventArgs class.
        /// </summary>
        /// <param name="progress">Modeling progress</param>
        /// <param name="progressInfo">Modeling progress info</param>
        public ModelingProgressEventArgs(ModelingProgress progress, ModelingProgressInfo progressInfo)
        {
            // Both values are get-only and fixed at construction. progressInfo is stored as given,
            // even when it is null.
            Progress = progress;
            ProgressInfo = progressInfo;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the modeling progress of the event.
        /// </summary>
        public ModelingProgress Progress { get; }

        /// <summary>
        /// Gets the modeling progress info.
        /// </summary>
        public ModelingProgressInfo ProgressInfo { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Gets a string representation of the instance.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Shows only the progress value. Scenario, year and manufacturer details come from
            // ProgressInfo.ToString().
            return Progress.ToString();
        }
        #endregion
    }
}
