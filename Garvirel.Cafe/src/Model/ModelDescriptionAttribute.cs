using System;

namespace Garvirel.Cafe.Model
{
    /// <summary>
    /// The model description is used to provide descriptive information about
    /// the model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class ModelDescriptionAttribute : Attribute
    {
        /// <summary>
        /// Initializes an instance of the ModelDescriptionAttribute class.
        /// </summary>
        public ModelDescriptionAttribute() : this(null, null, 0F) { }

        /// <summary>
        /// Initializes an instance of the ModelDescriptionAttribute class.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="description"></param>
        /// <param name="version"></param>
        public ModelDescriptionAttribute(string title, string description, float version)
        {
            // The parameterless constructor passes null, null and 0, which is exactly what
            // IsDefaultAttribute reports as default.
            Title = title;
            Description = description;
            Version = version;
        }

        /// <summary>
        /// Gets the name of the target model.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Gets the name of the target model, followed by its version.
        /// </summary>
        public string FullTitle { get { return Title + " (v." + VersionString + ")"; } }

        /// <summary>
        /// Gets the description of the target model.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Gets the version of the target model.
        /// </summary>
        public float Version { get; }

        /// <summary>
        /// Gets the formatted version of the target model.
        /// </summary>
        public string VersionString { get { return Version.ToString("0.0#"); } }

        /// <summary>
        /// Gets the full title.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Version is formatted with "0.0#", which keeps one or two decimals. For example,
            // title "Model" with version 2 gives "Model (v.2.0)", 1.5 gives "(v.1.5)" and 1.256
            // gives "(v.1.26)".
            return FullTitle;
        }

        /// <summary>
        /// Returns true if the version, description, and title are not set; otherwise false.
        /// </summary>
        /// <returns></returns>
        public override bool IsDefaultAttribute()
        {
            // Version is compared with exact float equality. Any non-zero version, or a non-empty
            // title or description, makes the attribute non-default.
            return Version == 0F &&
                string.IsNullOrEmpty(Description) &&
                string.IsNullOrEmpty(Title);
        }
    }
}
