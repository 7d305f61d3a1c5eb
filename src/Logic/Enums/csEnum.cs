/*
 * Groups result codes for record create and delete operations together with the names of
 * per-company settings.
 */
namespace BraraVel.Logic.Enums
{
    class csEnum
    {
        internal enum DatabaseRecordDeleteResult
        {
            Successful,
            HasConnections,
            Failed
        }

        internal enum DatabaseRecordCreateResult
        {
            Successful,
            AlreadyExist,
            Failed
        }

        /// <summary>
        /// Member names are stored as text in the settings table through ToString, so renaming a
        /// member cuts it off from rows saved under the old name; getCompanySetting also looks up
        /// an app-config property by the same name.
        /// </summary>
        internal enum CompanySettingsName
        {
            DepartmentIsVisibleForAssignments,
            PriorityIsVisibleForAssignments,
            DisciplineIsVisibleForWorkEntry,
            AllWorkAffordsVisibleForDesignManager,
            FolderIsVisibleForProjects,
            WorkListAccToAssign,
            ShowDrawingNumberInWorklist,
            ResourceIsVisible,
            CheckStartedJobForWorks,
            RevisionIsVisibleForWorkEntry,
            ApplicationTheme,
            ActivationIdIsVisibleForProjectManagement,
            ShowDurationInHours,
            DurationModeSeeded,
            CompanyHours,
            SpecialDays
        }
    }
}
