using System;

namespace Garvirel.Cafe.Model
{
    /// <summary>
    /// Specifies the state of the modeling process.
    /// </summary>
    [Serializable]
    public enum ModelingState
    {
        /// <summary>The model has not been started.</summary>
        Unstarted,
        /// <summary>A start of the model has been requested.</summary>
        StartRequested,
        /// <summary>The model is running.</summary>
        Running,
        /// <summary>A stop of the model has been requested.</summary>
        StopRequested,
        /// <summary>The model was stopped before it completed.</summary>
        Stopped,
        /// <summary>The model has completed.</summary>
        Completed,
        /// <summary>The model data is being compressed.</summary>
        Compressing
    }
}
