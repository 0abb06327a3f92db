using System;

namespace Garvirel.Cafe.Model
{
    /// <summary>
    /// Modeling state event argument.
    /// </summary>
    [Serializable]
    public class ModelingEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// Initializes an instnace of the ModelingEventArgs class.
        /// </summary>
        /// <param name="state">Modeling state of event</param>
        public ModelingEventArgs(ModelingState state)
        {
            // State has a private setter and is assigned only here, so it does not change after
            // construction.
            State = state;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the modling state of the event.
        /// </summary>
        public ModelingState State { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Gets a string representation of the instance.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces, for example, "State=Running".
            return string.Format("State={0}", State);
        }
        #endregion
    }
}
