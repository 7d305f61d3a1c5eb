using System;
using System.Collections.Generic;
using System.Linq;

namespace BraraVel.Logic
{
    class ReportWorkAffordCache
    {
        /// <summary>
        /// Cache keyed first by project and then by work. It is static and shared by all callers.
        /// </summary>
        internal static Dictionary<int, Dictionary<int, List<WorkAfford>>> _reportWorkAffordCache = new Dictionary<int, Dictionary<int, List<WorkAfford>>>();

        /// <summary>
        /// The first stored list for a work is kept, and later calls for the same work are ignored.
        /// Remove the entry first to replace it.
        /// </summary>
        public static void AddToReportWorkAffordCache(int projectID, int workID, List<WorkAfford> data)
        {
            if (!_reportWorkAffordCache.ContainsKey(projectID))
            {
                _reportWorkAffordCache[projectID] = new Dictionary<int, List<WorkAfford>>();
            }
            if (!_reportWorkAffordCache[projectID].ContainsKey(workID))
            {
                _reportWorkAffordCache[projectID][workID] = data;
            }
        }
        public static List<WorkAfford> GetFromReportWorkAffordCache(int projectID, int workID)
        {
            if (_reportWorkAffordCache.ContainsKey(projectID) && _reportWorkAffordCache[projectID].ContainsKey(workID))
            {
                // Returns the cached list itself, so changes made by the caller change the cache.
                return _reportWorkAffordCache[projectID][workID];
            }
            return null;
        }
        public static void RemoveFromReportWorkAffordCache(int projectID, int workID)
        {
            if (_reportWorkAffordCache.ContainsKey(projectID) && _reportWorkAffordCache[projectID].ContainsKey(workID))
            {
                _reportWorkAffordCache[projectID].Remove(workID);
                // An empty project entry is removed, so GetOldestWorkDate returns null for it
                // instead of searching an empty set.
                if (_reportWorkAffordCache[projectID].Count == 0)
                {
                    _reportWorkAffordCache.Remove(projectID);
                }
            }
        }
        public static void ClearReportWorkAffordCache()
        {
            _reportWorkAffordCache.Clear();
        }

        /// <summary>
        /// Gets the oldest work date from all work affordances in the cache for a specific project.
        /// Returns null if no work affordances with work dates are found.
        /// </summary>
        /// <param name="projectID">The project ID to search for</param>
        /// <returns>The oldest work date, or null if not found</returns>
        public static DateTime? GetOldestWorkDate(int projectID)
        {
            if (!_reportWorkAffordCache.ContainsKey(projectID))
            {
                return null;
            }

            // Iterate through all work IDs in the project's work cache
            return _reportWorkAffordCache[projectID]
                .SelectMany(kvp => kvp.Value)
                .OrderBy(wa => wa.Date)
                .Select(wa => (DateTime?)wa.Date)
                .FirstOrDefault();
        }
    }
}
