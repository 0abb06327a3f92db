using System;

namespace Garvirel.Cafe.Model
{
    /// <summary>
    /// Provides additional utility methods for enums.
    /// </summary>
    [Serializable]
    public static class EnumExtensions
    {
        #region ModelingState
        /// <summary>
        /// Determines if the modeling state is 'Unstarted'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsUnstarted(this ModelingState value)
        {
            // Each single-state helper is a plain equality test. A value outside the declared
            // members makes every one of them return false.
            return (value == ModelingState.Unstarted);
        }

        /// <summary>
        /// Determines if the modeling state is 'StartRequested'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsStartRequested(this ModelingState value)
        {
            return (value == ModelingState.StartRequested);
        }

        /// <summary>
        /// Determines if the modeling state is 'Running'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsRunning(this ModelingState value)
        {
            return (value == ModelingState.Running);
        }

        /// <summary>
        /// Determines if the modeling state is 'StopRequested'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsStopRequested(this ModelingState value)
        {
            return (value == ModelingState.StopRequested);
        }

        /// <summary>
        /// Determines if the modeling state is 'Stopped'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsStopped(this ModelingState value)
        {
            return (value == ModelingState.Stopped);
        }

        /// <summary>
        /// Determines if the modeling state is 'Completed'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsCompleted(this ModelingState value)
        {
            return (value == ModelingState.Completed);
        }

        /// <summary>
        /// Determines if data is being compressed
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsCompressing(this ModelingState value)
        {
            // Compressing is its own state, not a phase of Running, so IsRunning returns false
            // while data are being compressed.
            return (value == ModelingState.Compressing);
        }

        /// <summary>
        /// Determines if the modeling state is 'Running', 'StopRequested', or 'Compressing'.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsRunningStoppingOrCompressing(this ModelingState value)
        {
            // Unstarted and StartRequested give false, as do Stopped and Completed. A run that has
            // been asked to stop but has not yet stopped still counts.
            return IsRunning(value) || IsStopRequested(value) || IsCompressing(value);
        }

        /// <summary>
        /// Determines if the modeling state is 'Stopped' or 'Completed'.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsStoppedOrCompleted(this ModelingState value)
        {
            // True for Stopped or Completed only. Compressing is not included, so a run that is
            // still compressing gives false here.
            return IsStopped(value) || IsCompleted(value);
        }
        #endregion

        #region ModelingProgress
        /// <summary>
        /// Determines if the modeling progress is 'Unstarted'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsUnstarted(this ModelingProgress value)
        {
            // Each progress level has separate Starting and Completed values, and every helper
            // tests exactly one of them.
            return (value == ModelingProgress.Unstarted);
        }

        /// <summary>
        /// Determines if the modeling progress is 'ScenarioStarting'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsScenarioStarting(this ModelingProgress value)
        {
            return (value == ModelingProgress.ScenarioStarting);
        }

        /// <summary>
        /// Determines if the modeling progress is 'ScenarioCompleted'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsScenarioCompleted(this ModelingProgress value)
        {
            return (value == ModelingProgress.ScenarioCompleted);
        }

        /// <summary>
        /// Determines if the modeling progress is 'IterationStarting'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsIterationStarting(this ModelingProgress value)
        {
            return (value == ModelingProgress.IterationStarting);
        }

        /// <summary>
        /// Determines if the modeling progress is 'IterationCompleted'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsIterationCompleted(this ModelingProgress value)
        {
            return (value == ModelingProgress.IterationCompleted);
        }

        /// <summary>
        /// Determines if the modeling progress is 'ModelYearStarting'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsModelYearStarting(this ModelingProgress value)
        {
            // Neither the Starting nor the Completed helper covers the span between the two
            // events.
            return (value == ModelingProgress.ModelYearStarting);
        }

        /// <summary>
        /// Determines if the modeling progress is 'ModelYearCompleted'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsModelYearCompleted(this ModelingProgress value)
        {
            return (value == ModelingProgress.ModelYearCompleted);
        }

        /// <summary>
        /// Determines if the modeling progress is 'ManufacturerStarting'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsManufacturerStarting(this ModelingProgress value)
        {
            return (value == ModelingProgress.ManufacturerStarting);
        }

        /// <summary>
        /// Determines if the modeling progress is 'ManufacturerCompleted'
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsManufacturerCompleted(this ModelingProgress value)
        {
            return (value == ModelingProgress.ManufacturerCompleted);
        }
        #endregion
    }
}
