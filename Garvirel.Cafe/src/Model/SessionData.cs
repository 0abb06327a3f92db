using System;
using System.Collections.Generic;

using Garvirel.Cafe.ModelSettings;
using Garvirel.Cafe.MarketData.Design;
using Garvirel.Cafe.Utils;

namespace Garvirel.Cafe.Model
{
    /// <summary>
    /// Represents the session data that can be saved and re-loaded.
    /// Used in SessionWriter.WriteSessionData and SessionReader.ReadSessionData
    /// </summary>
    [Serializable]
    public class SessionData
    {
        /// <summary>
        /// Returned when no stored refresh interval is present.
        /// </summary>
        private const int DefaultRefreshInterval = 1000;

        public IComplianceModel ComplianceModel { get; set; }

        public IIndustry Data { get; set; }

        public ModelingSettings Settings { get; set; }

        public string UserNotes { get; set; }

        public string UserKeywords { get; set; }

        /// <summary>
        /// RefreshInterval is saved/loaded via an additional data elements to
        /// maintain backward compatibility with saved sessions.
        /// </summary>
        internal object RefreshInterval
        {
            get
            {
                // Kept in AdditionalData under "RefreshInterval". A missing key yields
                // DefaultRefreshInterval.
                return AdditionalData.TryGetValue("RefreshInterval", out object refreshInterval) ?
                    NumHelper.GetInt32(refreshInterval, DefaultRefreshInterval) : DefaultRefreshInterval;
            }
            // Typed as object so the raw fourth element of a legacy array can be assigned. The
            // setter always stores an int, with DefaultRefreshInterval passed as the fallback.
            set { AdditionalData["RefreshInterval"] = value is int ? (int)value : NumHelper.GetInt32(value, DefaultRefreshInterval); }
        }

        /// <summary>
        /// Get-only and created with the instance, so it is never null.
        /// </summary>
        public Dictionary<string, object> AdditionalData { get; } = new Dictionary<string, object>();
    }
}
