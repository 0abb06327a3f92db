using System;

namespace Garvirel.Cafe.Model
{
    /// <summary>
    /// Specifies the step that the modeling process has reached.
    /// </summary>
    [Serializable]
    public enum ModelingProgress
    {
        /// <summary>The model has not been started.</summary>
        Unstarted,
        /// <summary>A scenario is starting.</summary>
        ScenarioStarting,
        /// <summary>A scenario has completed.</summary>
        ScenarioCompleted,
        /// <summary>An iteration is starting.</summary>
        IterationStarting,
        /// <summary>An iteration has completed.</summary>
        IterationCompleted,
        /// <summary>A model year is starting.</summary>
        ModelYearStarting,
        /// <summary>A model year has completed.</summary>
        ModelYearCompleted,
        /// <summary>A manufacturer is starting.</summary>
        ManufacturerStarting,
        /// <summary>A manufacturer has completed.</summary>
        ManufacturerCompleted
    }
}
