/*
 * Keeps two process-wide static maps from project ID to lists of Work, one for project reports and
 * one for Gantt data. Lookups return null on a miss, and removal and clearing act on both maps
 * together.
 */
using System.Collections.Generic;

namespace BraraVel.Logic
{
    class ReportProjectCache
    {
        internal static Dictionary<int, List<Work>> _reportProjectCache = new Dictionary<int, List<Work>>();
        internal static Dictionary<int, List<Work>> _reportGanttCache = new Dictionary<int, List<Work>>();

        /// <summary>
        /// Keeps the first list stored for an ID and ignores later ones; remove the ID first to
        /// replace it.
        /// </summary>
        public static void AddToReportProjectCache(int projectID, List<Work> data)
        {
            if (!_reportProjectCache.ContainsKey(projectID))
            {
                _reportProjectCache.Add(projectID, data);
            }
        }
        public static List<Work> GetFromReportProjectCache(int projectID)
        {
            if (_reportProjectCache.ContainsKey(projectID))
            {
                return _reportProjectCache[projectID];
            }
            return null;
        }

        public static void AddToReportGanttCache(int projectID, List<Work> data)
        {
            // Unlike the project cache, this overwrites any existing entry.
            _reportGanttCache[projectID] = data;
        }
        public static List<Work> GetFromReportGanttCache(int projectID)
        {
            if (_reportGanttCache.ContainsKey(projectID))
            {
                return _reportGanttCache[projectID];
            }
            return null;
        }

        /// <summary>
        /// Drops the ID from both caches; a missing ID changes nothing.
        /// </summary>
        public static void RemoveFromReportProjectCache(int projectID)
        {
            if (_reportProjectCache.ContainsKey(projectID))
            {
                _reportProjectCache.Remove(projectID);
            }
            if (_reportGanttCache.ContainsKey(projectID))
            {
                _reportGanttCache.Remove(projectID);
            }
        }

        public static void ClearReportProjectCache()
        {
            _reportProjectCache.Clear();
            _reportGanttCache.Clear();
        }
    }
}
