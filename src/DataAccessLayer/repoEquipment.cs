namespace BraraVel.DataAccessLayer
{
    using System.Collections.Generic;
    using System.Linq;

    internal class repoEquipment
    {

        #region Get data      

        /// <summary>
        /// Get all equipment system
        /// </summary>
        /// <returns></returns>
        internal static List<EquipmentSystem> getAllEquipmentSystem()
        {
            using (var db = new scheduleClientEntities())
            {
                return db.EquipmentSystem
                .Where(r => r.CompanyID == csAppConfig.CompanyID)
                .OrderBy(r => r.Name).ToList();
            }
        }

        /// <summary>
        /// Get all sub equipment system
        /// </summary>
        /// <returns></returns>
        internal static List<EquipmentSubCategory> getAllSubEquipmentSystem()
        {
            using (var db = new scheduleClientEntities())
            {
                // Unlike getAllSubCategory this is not filtered by company, so it returns the
                // sub-categories of every company.
                return db.EquipmentSubCategory
                .OrderBy(r => r.Name).ToList();
            }
        }

        /// <summary>
        /// Get equipment sub-category by id
        /// </summary>
        /// <returns></returns>
        internal static List<EquipmentSubCategory> getEquipmentSubCategoryById(int id)
        {
            using (var db = new scheduleClientEntities())
            {

                return db.EquipmentSubCategory
               .Where(r => r.EquipmentSystemID == id)
               .OrderBy(r => r.Name).ToList();
            }
        }

        /// <summary>
        /// Get all equipment sub-category
        /// </summary>
        /// <returns></returns>
        internal static List<EquipmentSubCategory> getAllSubCategory()
        {
            using (var db = new scheduleClientEntities())
            {
                return db.EquipmentSubCategory
                .Where(r => r.EquipmentSystem.CompanyID == csAppConfig.CompanyID)
                .OrderBy(r => r.Name).ToList();
            }
        }

        /// <summary>
        /// Create equipment sub-category
        /// </summary>
        internal static void createEquipmentSubCategory(int systemId, string name)
        {
            using (var db = new scheduleClientEntities())
            {
                var newEq = new EquipmentSubCategory();
                newEq.EquipmentSystemID = systemId;
                newEq.Name = name;
                db.EquipmentSubCategory.Add(newEq);
                db.SaveChanges();
            }
        }
        /// <summary>
        /// Get ProjectEquipment records by equipmentId.
        /// </summary>
        /// <param name="equipmentID"></param>
        /// <returns></returns>
        internal static ProjectEquipment GetProjectEquipmentByEquipmentID(int equipmentID, int projectID)
        {
            using (var db = new scheduleClientEntities())
            {
                return db.ProjectEquipment
                    .FirstOrDefault(pe => pe.EquipmentID == equipmentID && pe.ProjectID == projectID);
            }


        }

        /// <summary>
        /// Create equipment system
        /// </summary>
        /// <param name="name"></param>
        internal static void createEquipmentSystem(string name)
        {
            using (var db = new scheduleClientEntities())
            {
                var newEq = new EquipmentSystem();
                newEq.Name = name;
                newEq.CompanyID = csAppConfig.CompanyID;
                db.EquipmentSystem.Add(newEq);
                db.SaveChanges();
            }

        }

        /// <summary>
        /// Get equipment system by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        internal static EquipmentSystem getEquipmentSystem(string name)
        {
            using (var db = new scheduleClientEntities())
            {
                // The single & is evaluated without short-circuit, but inside this query it still
                // means both conditions must hold.
                return db.EquipmentSystem.Where(r => r.CompanyID == csAppConfig.CompanyID & r.Name == name)
                   .FirstOrDefault();
            }
        }

        /// <summary>
        /// Get all equipments
        /// </summary>
        /// <returns></returns>
        internal static List<Equipment> getAllEquipments()
        {
            using (var db = new scheduleClientEntities())
            {
                return db.Equipment
                .Where(r => r.CompanyID == csAppConfig.CompanyID)
                .OrderBy(r => r.GeneralDescription).ToList();
            }
        }

        /// <summary>
        /// Add equipment
        /// </summary>
        /// <returns></returns>
        internal static int addEquipment(Equipment newEquipment)
        {
            using (var db = new scheduleClientEntities())
            {
                newEquipment.CompanyID = csAppConfig.CompanyID;
                db.Equipment.Add(newEquipment);
                db.SaveChanges();

                // The ID is set by SaveChanges; before that call it is not the database value.
                return newEquipment.ID;
            }
        }

        /// <summary>
        /// Get equipments by id
        /// </summary>
        /// <returns></returns>
        internal static Equipment getEquipmentsById(int id)
        {
            using (var db = new scheduleClientEntities())
            {
                // An ID that belongs to another company gives null, the same as an ID that does
                // not exist.
                return db.Equipment.Where(r => r.CompanyID == csAppConfig.CompanyID)
                .Where(r => r.ID == id)
                .OrderBy(r => r.GeneralDescription).FirstOrDefault();
            }
        }

        /// <summary>
        /// Update multiple equipment data
        /// </summary>
        /// <param name="updateData">equipment records to insert or update</param>
        /// <returns>(duplicateCount, strExceedingEquipment, totalTransactionProcessed) duplicateCount = no. of duplicate equipment details not saved, strExceedingEquipment = list of exceeding equipment details, totalTransactionProcessed = total items processed</returns>
        internal static (int, string, int) equipmentsUpdateRecs(List<Equipment> updateData)
        {
                             
            try 
            {
                string strExceedingEquipment = "";
                int duplicateCount = 0;
                int totalTransactionProcessed = 0;
               
                using (var db = new scheduleClientEntities())
                {
                    foreach (Equipment equipment in updateData)
                    {   
                        if (equipment != null)
                        {
                            var selectedEquipment = db.Equipment.Where(r => r.ID == equipment.ID).FirstOrDefault();
                            var occuredEquipment = db.Equipment.Where(r => r.GeneralDescription == equipment.GeneralDescription 
                                                                       && r.Brand == equipment.Brand
                                                                       && r.Model == equipment.Model
                                                                       && r.CompanyID == equipment.CompanyID).FirstOrDefault();
                            // A matching description, brand, model and company on a different ID
                            // is a duplicate: it is reported and not saved. The match uses the
                            // incoming CompanyID, not the configured one.
                            if (occuredEquipment != null && occuredEquipment.ID != equipment.ID)
                            {
                                duplicateCount++;
                                strExceedingEquipment += "Equipment: " + equipment.GeneralDescription + 
                                                       " (Brand: " + equipment.Brand + 
                                                       ", Model: " + equipment.Model +") already exists.\n---------------------------------------\n";                                    
                            }
                            else if (selectedEquipment == null) // insert
                            {                                
                                db.Equipment.Add(new Equipment
                                {
                                    EquipmentSystemID = equipment.EquipmentSystemID,
                                    EquipmentSubCategoryID = equipment.EquipmentSubCategoryID,
                                    GeneralDescription = equipment.GeneralDescription,
                                    Brand = equipment.Brand,
                                    Model = equipment.Model,
                                    Notes = equipment.Notes,
                                    CompanyID = csAppConfig.CompanyID,
                                    Watertightness = equipment.Watertightness,
                                    ClearOpeningHxB = equipment.ClearOpeningHxB,
                                    CutoutHxB = equipment.CutoutHxB,
                                    FireClass = equipment.FireClass,
                                    Weight = equipment.Weight
                                });

                                totalTransactionProcessed++;
                            }
                            else // update
                            {
                                totalTransactionProcessed++;                                

                                selectedEquipment.EquipmentSystemID = equipment.EquipmentSystemID;
                                selectedEquipment.EquipmentSubCategoryID = equipment.EquipmentSubCategoryID;
                                selectedEquipment.GeneralDescription = equipment.GeneralDescription;
                                selectedEquipment.Brand = equipment.Brand;
                                selectedEquipment.Model = equipment.Model;
                                selectedEquipment.Notes = equipment.Notes;
                                selectedEquipment.CompanyID = equipment.CompanyID;
                                selectedEquipment.Watertightness = equipment.Watertightness;
                                selectedEquipment.ClearOpeningHxB = equipment.ClearOpeningHxB;
                                selectedEquipment.CutoutHxB = equipment.CutoutHxB;
                                selectedEquipment.FireClass = equipment.FireClass;
                                selectedEquipment.Weight = equipment.Weight;
                            }
                        }
                    }

                    // One SaveChanges for the whole list means a failure in any row discards them
                    // all, and the catch then returns -1 for both counts.
                    db.SaveChanges();
                }

                return (duplicateCount, strExceedingEquipment, totalTransactionProcessed);
            }
            catch { return (-1, "", -1); }
        }

        /// <summary>
        /// Remove multiple equipment records
        /// </summary>
        /// <param name="recIds">list of equipment items by ID</param>
        internal static void deleteEquipmentRecords(List<int> recIds)
        {
            using (var db = new scheduleClientEntities())
            {
                // Remove related ProjectEquipment records first
                var projectEquipmentToRemove = db.ProjectEquipment.Where(pe => recIds.Contains(pe.EquipmentID)).ToList();
                // Project rows that refer to the equipment are removed in the same save, so no
                // project row is left pointing at deleted equipment, and their links go before them.
                var projectEquipmentIds = projectEquipmentToRemove.Select(pe => pe.ID).ToList();
                db.EquipmentLink.RemoveRange(
                    db.EquipmentLink.Where(el => el.SchedulerID.HasValue && projectEquipmentIds.Contains(el.SchedulerID.Value))
                );
                db.ProjectEquipment.RemoveRange(projectEquipmentToRemove);

                // Now remove the Equipment records
                var equipToRemove = db.Equipment.Where(e => recIds.Contains(e.ID)).ToList();
                db.Equipment.RemoveRange(equipToRemove);

                db.SaveChanges();
            }
        }

        /// <summary>
        /// Remove multiple equipment sub-category records
        /// </summary>
        /// <param name="recIds">list of sub-category items by ID</param>
        internal static void deleteSubCategoryEquipmentRecords(List<int> recIds)
        {
            using (var db = new scheduleClientEntities())
            {
                db.EquipmentSubCategory.RemoveRange(db.EquipmentSubCategory.Where(r => recIds.Contains(r.ID)).ToList());
                db.SaveChanges();

            }
        }

        // PROJECT EQUIPMENT

        /// <summary>
        /// Get all project equipment
        /// </summary>
        /// <returns></returns>
        internal static List<ProjectEquipment> getAllProjectEquipment()
        {
            using (var db = new scheduleClientEntities())
            {
                // Left as a query and not materialised, so the Contains below becomes one SQL
                // subquery.
                var companyProjectIds = db.Project
                                       .Where(p => p.CompanyID == csAppConfig.CompanyID)
                                       .Select(p => p.ID);

                return db.ProjectEquipment
               .Where(r => companyProjectIds.Contains(r.ProjectID))
               .OrderBy(r => r.Project.Name).ToList();
            }
        }

        /// <summary>
        /// Get all project equipment by project ID
        /// </summary>
        /// <returns></returns> 
        internal static List<ProjectEquipment> getAllProjectEquipmentByProjectId(int projectId)
        {
            using (var db = new scheduleClientEntities())
            {
                // Get the IDs of projects that belong to the current company
                var companyProjectIds = db.Project
                                         .Where(p => p.CompanyID == csAppConfig.CompanyID)
                                         .Select(p => p.ID);
   
                return db.ProjectEquipment
               .Where(r => companyProjectIds.Contains(r.ProjectID) && r.ProjectID == projectId)
               .OrderBy(r => r.Project.Name).ToList();
            }
        }
        
        /// <summary>
        /// Update multiple Project Equipment data
        /// </summary>
        /// <param name="updateData">project equipment records to insert or update</param>
        /// <returns>(duplicateCount, strExceedingProjectEquipment, totalTransactionProcessed) duplicateCount = no. of duplicate project equipment details not saved, strExceedingProjectEquipment = list of exceeding Project equipment details, totalTransactionProcessed = total items processed</returns>
        internal static (int, string, int) projectEquipmentUpdateRecs(List<ProjectEquipment> updateData)
        {
            try
            {
                string strExceedingProjectEquipment = "";
                int duplicateCount = 0;
                int totalTransactionProcessed = 0;

                // Track newly inserted Scheduler-created records, grouped by project,
                // so each project's records are pushed to Analytics in one batch below.
                var newSchedulerRecordsByProject = new Dictionary<int, List<ProjectEquipment>>();

                using (var db = new scheduleClientEntities())
                {
                    foreach (ProjectEquipment projectEquipment in updateData)
                    {
                        if (projectEquipment != null)
                        {
                            var selectedProjectEquipment = db.ProjectEquipment.Where(r => r.ID == projectEquipment.ID).FirstOrDefault();
                            var occuredProjectEquipment = db.ProjectEquipment.Where(r => r.EquipmentID == projectEquipment.EquipmentID 
                                                                                     && r.ProjectID == projectEquipment.ProjectID
                                                                                     && (r.PoseNumber ?? "") == (projectEquipment.PoseNumber ?? "")).FirstOrDefault();
                            // The duplicate check is on equipment, project and pose number (null and
                            // empty alike, as the import compares them); the same row with a
                            // different ID is reported instead of saved. That branch reads
                            // Equipment and Project navigation properties, so the incoming object
                            // must have them loaded.
                            if (occuredProjectEquipment != null && occuredProjectEquipment.ID != projectEquipment.ID)
                            {
                                duplicateCount++;
                                strExceedingProjectEquipment += "ProjectEquipment: " + projectEquipment.Equipment.GeneralDescription + " already exists for Project: " + projectEquipment.Project.Name + ".\n---------------------------------------\n";
                            }
                            else if (selectedProjectEquipment == null) // insert
                            {
                                // A blank source is treated as "Scheduler"; any other value is
                                // kept and the row is not pushed to Analytics.
                                string newSource = string.IsNullOrEmpty(projectEquipment.Source) ? "Scheduler" : projectEquipment.Source;
                                var newRecord = new ProjectEquipment
                                {
                                    EquipmentID = projectEquipment.EquipmentID,
                                    Quantity = projectEquipment.Quantity,
                                    ProjectID = projectEquipment.ProjectID,
                                    PoseNumber = projectEquipment.PoseNumber,
                                    Position = projectEquipment.Position,
                                    SillHeightAbFinishedDeck = projectEquipment.SillHeightAbFinishedDeck,
                                    HasDrawing = projectEquipment.HasDrawing,
                                    IsOrdered = projectEquipment.IsOrdered,
                                    Source = newSource
                                };
                                db.ProjectEquipment.Add(newRecord);

                                // Only Scheduler-created records get pushed to Analytics
                                if (newSource == "Scheduler")
                                {
                                    if (!newSchedulerRecordsByProject.TryGetValue(newRecord.ProjectID, out var bucket))
                                    {
                                        bucket = new List<ProjectEquipment>();
                                        newSchedulerRecordsByProject[newRecord.ProjectID] = bucket;
                                    }
                                    bucket.Add(newRecord);
                                }

                                totalTransactionProcessed++;
                            }
                            else // update
                            {
                                totalTransactionProcessed++;
                                selectedProjectEquipment.EquipmentID = projectEquipment.EquipmentID;
                                selectedProjectEquipment.Quantity = projectEquipment.Quantity;
                                selectedProjectEquipment.ProjectID = projectEquipment.ProjectID;
                                selectedProjectEquipment.PoseNumber = projectEquipment.PoseNumber;

                                selectedProjectEquipment.Position = projectEquipment.Position;
                                selectedProjectEquipment.SillHeightAbFinishedDeck = projectEquipment.SillHeightAbFinishedDeck;
                                selectedProjectEquipment.HasDrawing = projectEquipment.HasDrawing;
                                selectedProjectEquipment.IsOrdered = projectEquipment.IsOrdered;
                            }
                        }
                    }

                    // Every insert and update in the batch is saved in one call, so a failure
                    // saves none of them and returns -1.
                    db.SaveChanges();
                }

                // Now that IDs are assigned (SaveChanges above), push the new
                // Scheduler-created equipment rows to ValvivelAnalytics, one batch per project.
                foreach (var kvp in newSchedulerRecordsByProject)
                {
                    // The rows are only pushed after SaveChanges has given them real IDs; a row
                    // that still has no positive ID is left out.
                    var ids = kvp.Value
                        .Select(pe => pe.ID)
                        .Where(id => id > 0)
                        .ToList();

                    if (ids.Count > 0)
                    {
                        // This runs after the scheduler commit; the push shows its own failure, so
                        // the batch's own counts are still returned: the scheduler rows are saved.
                        repoEquipmentSync.PushNewSchedulerItemsToAnalytics(kvp.Key, ids);
                    }


                }

                return (duplicateCount, strExceedingProjectEquipment, totalTransactionProcessed);
            }
            catch { return (-1, "", -1); }
        }

        /// <summary>
        /// Edited equipment details, together with the project equipment row and the
        /// category and sub-category names they were edited under.
        /// </summary>
        internal class EquipmentEditInfo
        {
            public int ProjectEquipmentId;
            public string CategoryName;
            public string SubCategoryName;
            public Equipment Equipment;
        }

        /// <summary>
        /// Save edits to existing scheduler Equipment records, then push the same edit
        /// out to the linked records.
        /// </summary>
        internal static void equipmentUpdateAndSync(List<EquipmentEditInfo> edits)
        {
            if (edits == null || edits.Count == 0) return;

            // --- Local: save the edited Equipment record(s) ---
            try
            {
                using (var db = new scheduleClientEntities())
                {
                    foreach (var ed in edits)
                    {
                        // Entries with no equipment or with no real database ID are skipped
                        // quietly, and so are IDs not found.
                        if (ed?.Equipment == null || ed.Equipment.ID <= 0) continue;

                        var target = db.Equipment.FirstOrDefault(r => r.ID == ed.Equipment.ID);
                        if (target == null) continue;

                        target.GeneralDescription = ed.Equipment.GeneralDescription;
                        target.Brand = ed.Equipment.Brand;
                        target.Model = ed.Equipment.Model;
                        target.Notes = ed.Equipment.Notes;
                        target.Watertightness = ed.Equipment.Watertightness;
                        target.ClearOpeningHxB = ed.Equipment.ClearOpeningHxB;
                        target.CutoutHxB = ed.Equipment.CutoutHxB;
                        target.FireClass = ed.Equipment.FireClass;
                        target.Weight = ed.Equipment.Weight;
                        // A system ID of zero or less is read as "not set" and leaves the stored
                        // system unchanged. The sub-category is always copied, so a null here
                        // clears it.
                        if (ed.Equipment.EquipmentSystemID > 0)
                            target.EquipmentSystemID = ed.Equipment.EquipmentSystemID;
                        target.EquipmentSubCategoryID = ed.Equipment.EquipmentSubCategoryID;
                    }

                    db.SaveChanges();
                }
            }
            catch (System.Exception ex)
            {
                BraraVel.Logic.Handlers.csLogHandler.msb(
                    "Equipment details could not be saved: " + (ex.InnerException?.Message ?? ex.Message), false);
                // If the local save fails, the linked records are not touched, so both sides stay
                // matched.
                return;
            }

            // --- Push the edit out to the linked Analytics items ---
            repoEquipmentSync.UpdateLinkedWeightInfo(edits);
        }

        /// <summary>
        /// Looks up the ValvivelAnalytics WeightInfo id linked to each scheduler item. 
        /// SchedulerID in EquipmentLink = ProjectEquipment.ID.
        /// </summary>
        internal static System.Collections.Generic.Dictionary<int, int> GetLinkedWeightIds(System.Collections.Generic.List<int> recIds)
        {
            var result = new System.Collections.Generic.Dictionary<int, int>();
            if (recIds == null || recIds.Count == 0) return result;

            using (var db = new scheduleClientEntities())
            {
                var pairs = db.EquipmentLink
                    .Where(el => el.SchedulerID.HasValue
                              && el.WeightID.HasValue
                              && recIds.Contains(el.SchedulerID.Value))
                    .Select(el => new { Pe = el.SchedulerID.Value, Wi = el.WeightID.Value })
                    .ToList();

                // If several links point to one scheduler row, the last one read wins; the result
                // holds one weight ID per scheduler ID.
                foreach (var p in pairs)
                    result[p.Pe] = p.Wi;
            }
            return result;
        }

        /// <summary>
        /// Given a list of ValvivelAnalytics WeightInfo ids, returns the plain Item (description)
        /// name for each one, looked up straight out of the analytics database. Used only to give
        /// the user a readable list when a selected scheduler delete would take a synced analytics
        /// item or two down with it. Falls back to an empty list on error rather than blocking the
        /// delete over a purely informational lookup.
        /// </summary>
        internal static System.Collections.Generic.List<string> GetLinkedWeightItemNames(System.Collections.Generic.List<int> weightIds)
        {
            var result = new System.Collections.Generic.List<string>();
            if (weightIds == null || weightIds.Count == 0) return result;

            try
            {
                using (var analytics = new analyticsEntities())
                {
                    result = analytics.WeightInfo
                        .Where(w => weightIds.Contains(w.ID))
                        .Select(w => w.Item)
                        .ToList();
                }
            }
            catch
            {
                // Informational only - never block the delete over a failed name lookup.
            }

            return result;
        }
        
        /// <summary>
        /// Remove multiple project equipment records
        /// </summary>
        /// <param name="recIds">list of project equipment items by ID</param>
        internal static void deleteProjectEquipmentRecords(List<int> recIds, bool deleteAnalyticsToo = false)
        {
            if (recIds == null || recIds.Count == 0) return;

            // Capture the linked ValvivelAnalytics WeightInfo ids BEFORE we delete anything - the
            // scheduler links are about to be removed and would lose this lookup otherwise.
            System.Collections.Generic.List<int> weightIdsToDelete = null;
            if (deleteAnalyticsToo)
            {
                // Distinct because several scheduler rows can link to the same analytics item.
                weightIdsToDelete = GetLinkedWeightIds(recIds).Values.Distinct().ToList();
            }

            // Links are removed before the rows they point to; both go in one SaveChanges.
            using (var db = new scheduleClientEntities())
            {
     
                // Remove all EquipmentLink records referencing these ProjectEquipment IDs
                db.EquipmentLink.RemoveRange(
                    db.EquipmentLink.Where(el => el.SchedulerID.HasValue && recIds.Contains(el.SchedulerID.Value))
                );

                // Remove the ProjectEquipment records
                var projectEquipmentToRemove = db.ProjectEquipment.Where(r => recIds.Contains(r.ID)).ToList();
                    
                db.ProjectEquipment.RemoveRange(projectEquipmentToRemove);

                db.SaveChanges();
            }

            // Deferred as a hard opt-in after the scheduler rows are confirmed committed - a
            // failure here must never roll back or hide a successful scheduler delete.
            if (deleteAnalyticsToo && weightIdsToDelete != null && weightIdsToDelete.Count > 0)
            {
                try
                {
                    using (var analytics = new analyticsEntities())
                    {
                        analytics.WeightInfo.RemoveRange(
                            analytics.WeightInfo.Where(w => weightIdsToDelete.Contains(w.ID))
                        );
                        analytics.SaveChanges();
                    }
                }
                catch (System.Exception ex)
                {
                    BraraVel.Logic.Handlers.csLogHandler.msb(
                        "Scheduler item(s) deleted, but the linked Analytics item(s) could not be removed: " + (ex.InnerException?.Message ?? ex.Message), false);
                }
            }
        }

        /// <summary>
        /// Clears every Project Equipment (scheduler) record for one project, plus any
        /// EquipmentLink rows referencing those records. Mirrors the single-row
        /// deleteProjectEquipmentRecords above (SchedulerID in EquipmentLink = ProjectEquipment.ID);
        /// just bulk-by-project instead of by explicit ID list.
        /// </summary>
        internal static void deleteProjectEquipmentRecordsByProject(int projectId)
        {
            using (var db = new scheduleClientEntities())
            {
                // The IDs are read first because the link table is matched on SchedulerID, not
                // through a navigation property.
                var peIds = db.ProjectEquipment
                    .Where(r => r.ProjectID == projectId)
                    .Select(r => r.ID)
                    .ToList();

                if (peIds.Count > 0)
                {
                    db.EquipmentLink.RemoveRange(
                        db.EquipmentLink.Where(el => el.SchedulerID.HasValue && peIds.Contains(el.SchedulerID.Value))
                    );
                }

                db.ProjectEquipment.RemoveRange(
                    db.ProjectEquipment.Where(r => r.ProjectID == projectId).ToList()
                );

                db.SaveChanges();
            }
        }

        /// <summary>
        /// Add records from excel
        /// </summary>
        internal static (int equipmentAdded, int rowsAdded) excelImportAdd(
            List<EquipmentSystem> equipmentSystemList,
            List<EquipmentSubCategory> equipmentSubCategoryList,
            List<Equipment> equipmentList,
            List<ProjectEquipment> projectEquipmentList)
        {
            // Maps: original (negative) ID -> real DB ID
            var systemIdMap = new Dictionary<int, int>();
            var subCatIdMap = new Dictionary<int, int>();
            var equipmentIdMap = new Dictionary<int, int>();

            // Track which DB Equipment IDs were actually newly inserted (not pre-existing)
            var newlyInsertedEquipmentIds = new HashSet<int>();
            // Dedup: track "projectId|equipmentId|poseNumber" combos already inserted or in DB
            var insertedProjectEquipSet = new HashSet<string>();
            int rowsAdded = 0;

            // Collect only Scheduler-origin ProjectEquipment IDs, grouped by project, so each
            // project's rows can be pushed to Analytics in one batch afterwards.
            // See ProjectEquipment.Source.
            var newSchedulerRecordsByProject = new Dictionary<int, List<ProjectEquipment>>();
     
            using (var db = new scheduleClientEntities())
            {
             
                // Link equipment system
               foreach (var eqSys in equipmentSystemList)
                {
                    int origId = eqSys.ID;

                    // IDs of zero or above are existing database records and map to themselves.
                    // Negative IDs are placeholders for new rows and are replaced by the database
                    // ID on save.
                    if (eqSys.ID > -1)
                    {
                        systemIdMap.Add(origId, eqSys.ID);                      
                    }
                    else
                    {
                        db.EquipmentSystem.Add(eqSys);
                        // Saved per row so the generated ID can be put in the map before any child
                        // row refers to it.
                        db.SaveChanges();
                        systemIdMap.Add(origId, eqSys.ID);
       
                    }

                }
                
                // Link sub-category
                foreach (var subCat in equipmentSubCategoryList)
                {
                    int origId = subCat.ID;

                    if (subCat.ID > -1)
                    {
                        subCatIdMap.Add(origId, subCat.ID);
                    }
                    else
                    {
                        // The parent system must appear in equipmentSystemList, or this throws.
                        // That is why systems are saved before sub-categories, and sub-categories
                        // before equipment.
                        subCat.EquipmentSystemID = systemIdMap[subCat.EquipmentSystemID];
                        db.EquipmentSubCategory.Add(subCat);
                        db.SaveChanges();
                        subCatIdMap.Add(origId, subCat.ID);
                    }    
                    
                } 
                
                // Link equipment
               foreach (var equip in equipmentList)
                {
                    int origId = equip.ID;

                    if (equip.ID > -1)
                    {
                        equipmentIdMap.Add(origId, equip.ID);
                    }
                    else
                    {
                        equip.EquipmentSystemID = systemIdMap[equip.EquipmentSystemID];
                        // An unmapped sub-category ID, such as an existing positive one, is left
                        // as it is rather than failing.
                        if (equip.EquipmentSubCategoryID.HasValue && subCatIdMap.TryGetValue(equip.EquipmentSubCategoryID.Value, out var mappedSubCatId))
                            equip.EquipmentSubCategoryID = mappedSubCatId;
                        db.Equipment.Add(equip);
                        db.SaveChanges();
                        equipmentIdMap.Add(origId, equip.ID);
                        newlyInsertedEquipmentIds.Add(equip.ID);
                    }

                }
                
                // Insert project equipment — deduplicate against both in-memory and DB
                foreach (var eq in projectEquipmentList)
                {
                    // Throws KeyNotFoundException if a row refers to an equipment ID that is not
                    // in equipmentList, so every referenced equipment must be passed in, whether
                    // it exists already or is new.
                    eq.EquipmentID = equipmentIdMap[eq.EquipmentID];

                    // A null pose number and an empty one give the same key, matching the database
                    // check below, which also treats null and "" as equal.
                    string dedupKey = $"{eq.ProjectID}|{eq.EquipmentID}|{eq.PoseNumber ?? ""}";
                    if (insertedProjectEquipSet.Contains(dedupKey))
                        continue;

                    // For newly-created equipment, skip DB check (guaranteed new)
                    // For pre-existing equipment, check DB for duplicate
                    if (!newlyInsertedEquipmentIds.Contains(eq.EquipmentID))
                    {
                        string pn = eq.PoseNumber;
                        bool dbDup = string.IsNullOrEmpty(pn)
                            ? db.ProjectEquipment.Any(pe => pe.ProjectID == eq.ProjectID
                                                        && pe.EquipmentID == eq.EquipmentID
                                                        && (pe.PoseNumber == null || pe.PoseNumber == ""))
                            : db.ProjectEquipment.Any(pe => pe.ProjectID == eq.ProjectID
                                                        && pe.EquipmentID == eq.EquipmentID
                                                        && pe.PoseNumber == pn);
                        if (dbDup)
                            continue;
                    }

                    // Imported rows come from an external spreadsheet, so stamp the origin as
                    // Scheduler - these are exactly what the Push button should offer to take over.
                    if (string.IsNullOrEmpty(eq.Source))
                        eq.Source = "Scheduler";

                    db.ProjectEquipment.Add(eq);
                    // Saving row by row means a failure part way leaves the earlier rows
                    // committed; nothing is rolled back.
                    db.SaveChanges(); // SaveChanges needed here so we get the DB-assigned ProjectEquipment.ID below
                    insertedProjectEquipSet.Add(dedupKey);
                    // Only inserted project rows are counted. Skipped duplicates go
                    // through the continue statements above and are never counted.
                    rowsAdded++;

                    // A source value supplied by the caller other than "Scheduler" is kept as is
                    // and is not pushed.
                    if (eq.Source == "Scheduler")
                    {
                        if (!newSchedulerRecordsByProject.TryGetValue(eq.ProjectID, out var bucket))
                        {
                            bucket = new List<ProjectEquipment>();
                            newSchedulerRecordsByProject[eq.ProjectID] = bucket;
                        }
                        bucket.Add(eq);
                    }
                }   
            }

            // Now that IDs are assigned (SaveChanges above), push the freshly imported
            // Scheduler-origin equipment rows to ValvivelAnalytics, one batch per project.
            foreach (var kvp in newSchedulerRecordsByProject)
            {
                var ids = kvp.Value
                    .Select(pe => pe.ID)
                    .Where(id => id > 0)
                    .ToList();

                if (ids.Count > 0)
                {
                    repoEquipmentSync.PushNewSchedulerItemsToAnalytics(kvp.Key, ids);
                }
            }

            // Number of equipment and of project equipment that have actually been inserted into database.
            return (newlyInsertedEquipmentIds.Count, rowsAdded);
        }

        /// <summary>
        /// Normalizes a picklist/catalog name for case- and whitespace-insensitive matching.
        /// The analytics spreadsheet routinely writes the same picklist with slightly different
        /// spacing/capitalization (e.g. "Glass/Ports Aft vice funnel" vs "Glass/ Ports Aft vice
        /// funnel"), which an exact string compare treats as two different, duplicate entries.
        /// </summary>
        internal static string NormalizeCatalogName(string name)
        {
            // Null, empty and whitespace-only input all become "", so such names match each other.
            // Example: "  Glass/ Ports\tAFT " becomes "glass/ports aft". Spaces after a slash are
            // dropped, so the "Ports/" and "Ports/ " forms match.
            if (string.IsNullOrWhiteSpace(name)) return "";

            var sb = new System.Text.StringBuilder(name.Length);
            bool inWhitespace = false;
            // Each run of whitespace, tabs included, collapses to one space, and trimming first
            // means no leading or trailing space is ever added.
            foreach (char ch in name.Trim())
            {
                if (char.IsWhiteSpace(ch))
                {
                    if (!inWhitespace && sb[sb.Length - 1] != '/')
                    {
                        sb.Append(' ');
                        inWhitespace = true;
                    }
                }
                else
                {
                    sb.Append(char.ToLowerInvariant(ch));
                    inWhitespace = false;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Pulls Equipment (WeightInfo) rows from ValvivelAnalytics for the yacht linked to the
        /// given project and loads them into the scheduler. Categories and sub-categories are
        /// auto-created as needed instead of failing on anything unmatched. Only adds genuinely
        /// new rows, skipping anything already in the scheduler (same Description + Brand).
        /// Returns the number of equipment records and project rows added.
        /// </summary>
        internal static (bool linkFound, int equipmentAdded, int rowsAdded) bringEquipmentFromAnalytics(int projectId)
        {
            var link = repoProjectLink.GetLinkForProject(projectId);
            // Without a linked yacht there is nothing to pull; linkFound = false lets the caller
            // show a different message than for an empty pull.
            if (link == null || !link.WeightID.HasValue)
        {
                return (false, 0, 0);
            }

            int linkedYachtId = link.WeightID.Value;

            List<WeightInfo> analyticsRows;
            System.Collections.Generic.Dictionary<int, string> subCategoryNameById;
            System.Collections.Generic.Dictionary<int, string> categoryNameById;
            using (var analytics = new analyticsEntities())
            {
                analyticsRows = analytics.WeightInfo
                    .Where(w => w.YachtID == linkedYachtId)
                    .ToList();
                // Both picklists are loaded whole into memory so each row resolves names without
                // another database round trip; a null name becomes "".
                subCategoryNameById = analytics.SubCategory.ToDictionary(s => s.ID, s => s.Name ?? "");
                // Fallback picklist: some analytics rows only store the picklist value as a
                // numeric Category ID (like SubCategoryID), with the Category column left empty.
                categoryNameById = analytics.Category.ToDictionary(c => c.ID, c => c.Name ?? "");
            }

            // A link with no analytics rows still reports linkFound as true, so the caller can
            // tell "nothing to pull" apart from "no linked yacht".
            if (analyticsRows.Count == 0) return (true, 0, 0);
        
            int equipmentAdded = 0;
            int rowsAdded = 0;

            using (var db = new scheduleClientEntities())
            {
                // Full, unfiltered catalogs of the current company, so a genuine duplicate
                // is never hidden and re-created here.
                var existingSystems = db.EquipmentSystem.Where(s => s.CompanyID == csAppConfig.CompanyID).ToList();
                var existingEquipment = db.Equipment.Where(e => e.CompanyID == csAppConfig.CompanyID).ToList();
                // Load all sub-categories up front so each name is resolved once, before
                // any equipment record is inserted.
                var existingSubCategories = db.EquipmentSubCategory.Where(sc => sc.EquipmentSystem.CompanyID == csAppConfig.CompanyID).ToList();

                // Cache keyed by normalized name, so "Glass/ Ports Aft vice funnel" and
                // "Glass/Ports Aft vice funnel" share one EquipmentSystem and one
                // EquipmentSubCategory instead of two near-identical ones.
                var systemIdByCategoryName = new Dictionary<string, int>();
                var subCategoryIdByKey = new Dictionary<string, int>();

                foreach (var a in analyticsRows)
                {
                    // Category name, falling back to the Category ID lookup when the text is empty.
                    string rawCategoryName = (a.Category ?? "").Trim();
                    // The ID lookup is only tried when the text column is empty; a non-empty text
                    // always takes precedence over the numeric ID.
                    if (rawCategoryName.Length == 0 && a.CategoryID.HasValue && categoryNameById.TryGetValue(a.CategoryID.Value, out var resolvedCategoryName))
                        rawCategoryName = (resolvedCategoryName ?? "").Trim();

                    string categoryKey = NormalizeCatalogName(rawCategoryName);

                    if (!systemIdByCategoryName.TryGetValue(categoryKey, out var systemId))
                    {
                        // No fuzzy matching back toward pre-existing scheduler systems - matching
                        // is purely by normalized name, and anything unmatched gets created.
                        var foundSystem = existingSystems.FirstOrDefault(s => NormalizeCatalogName(s.Name) == categoryKey);
                        // Fallback: an analytics-created system already exists under the "(Analytics)"
                        // suffix (the only kind this function ever creates - only newly-created records
                        // get that suffix), so reuse it instead of creating an exact duplicate.
                        if (foundSystem == null)
                        {
                            var suffixedKey = NormalizeCatalogName(rawCategoryName.Length > 0 ? rawCategoryName + " (Analytics)" : "Uncategorized (Analytics)");
                            foundSystem = existingSystems.FirstOrDefault(s => NormalizeCatalogName(s.Name) == suffixedKey);
                        }

                        if (foundSystem == null)
                        {
                            // Rows with no category name at all share a single "Uncategorized
                            // (Analytics)" system, because an equipment record always needs a
                            // system.
                            var suffix = string.IsNullOrEmpty(rawCategoryName) ? "Uncategorized (Analytics)" : rawCategoryName + " (Analytics)";
                            var newSystem = new EquipmentSystem { Name = suffix, CompanyID = csAppConfig.CompanyID };
                            db.EquipmentSystem.Add(newSystem);
                            // Saved at once so the new ID exists for the sub-categories and
                            // equipment created in this same pass; it is also added to the cached
                            // list so later rows find it.
                            db.SaveChanges();
                            existingSystems.Add(newSystem);
                            systemId = newSystem.ID;
                        }
                        else
                        {
                            systemId = foundSystem.ID;
                        }

                        systemIdByCategoryName[categoryKey] = systemId;
                    }

                    // Sub-category - a null here is common and stays null on new records.
                    int? subCategoryId = null;
                    string rawSubCategory = "";
                    if (a.SubCategoryID.HasValue && subCategoryNameById.TryGetValue(a.SubCategoryID.Value, out var subCatName))
                        rawSubCategory = (subCatName ?? "").Trim();

                    // Only ever a *real* sub-category here - a blank analytics value stays NULL
                    // rather than getting coerced into a placeholder entry. The "Uncategorized"
                    // catch-all only belongs on the *system* side, where every row needs
                    // somewhere to live even when its picklist value is missing.
                    if (rawSubCategory.Length > 0)
                    {
                        // The key carries the system id, so one sub-category name under two
                        // different systems maps to two separate sub-categories, for example
                        // "12|aft" and "15|aft".
                        var subKey = systemId + "|" + NormalizeCatalogName(rawSubCategory);
                        if (!subCategoryIdByKey.TryGetValue(subKey, out var eSubId))
                        {
                            var existingSub = existingSubCategories.FirstOrDefault(sc => sc.EquipmentSystemID == systemId && NormalizeCatalogName(sc.Name) == NormalizeCatalogName(rawSubCategory));

                            if (existingSub == null)
                            {
                                var newSub = new EquipmentSubCategory { Name = rawSubCategory, EquipmentSystemID = systemId };
                                db.EquipmentSubCategory.Add(newSub);
                                db.SaveChanges();
                                existingSubCategories.Add(newSub);
                                eSubId = newSub.ID;
                            }
                            else
                            {
                                eSubId = existingSub.ID;
                            }

                            subCategoryIdByKey[subKey] = eSubId;
                        }

                        subCategoryId = eSubId;
                    }

                    string desc = (a.Item ?? "").Trim();
                    string brand = (a.Brand ?? "").Trim();
                    // Unit weight wins over total weight when both are present, and invariant
                    // culture keeps a decimal point regardless of the machine's regional settings.
                    // When both are null the result is an empty string.
                    string weight = (a.UnitWeight ?? a.Weight).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    // A missing, zero or negative analytics quantity becomes 1, so every pulled
                    // row has at least one unit.
                    int qty = (a.Quantity.HasValue && a.Quantity.Value > 0) ? a.Quantity.Value : 1;

                    // Dedup on Description + Brand only - a SubCategoryID mismatch between the two
                    // systems, or the source item being categorized differently on each side, would
                    // otherwise slip past a key that included it and re-insert a copy of an equipment
                    // record the scheduler already has.
                    string descKey = desc.ToLower();
                    string brandKey = brand.ToLower();
                    // Description and brand are trimmed and lower-cased on both sides before
                    // comparing, so "Pump " and "pump" resolve to one record. Model is not part of
                    // this key, unlike the duplicate check in equipmentsUpdateRecs.
                    var resolved = existingEquipment.FirstOrDefault(r =>
                        (r.GeneralDescription ?? "").Trim().ToLower() == descKey
                        && (r.Brand ?? "").Trim().ToLower() == brandKey);

                    int resolvedId;
                    if (resolved != null)
                    {
                        resolvedId = resolved.ID;
                        // Only ever fills in an *empty* sub-category slot on an existing record -
                        // a record already set to something specific is never overwritten.
                        if (subCategoryId.HasValue && !resolved.EquipmentSubCategoryID.HasValue && resolved.EquipmentSystemID == systemId)
                        {
                            var toUpdate = db.Equipment.FirstOrDefault(e => e.ID == resolvedId);
                            if (toUpdate != null)
                            {
                                toUpdate.EquipmentSubCategoryID = subCategoryId;
                                db.SaveChanges();
                            }
                            // The cached copy is updated too, so a later analytics row for the
                            // same item sees the slot as filled and does not write it again.
                            resolved.EquipmentSubCategoryID = subCategoryId;
                        }
                    }
                    else
                    {
                        var newEquipment = new Equipment
                        {
                            GeneralDescription = desc,
                            Brand = brand,
                            Model = "",
                            Notes = "Imported from ValvivelAnalytics",
                            Weight = weight,
                            Watertightness = "",
                            ClearOpeningHxB = "",
                            CutoutHxB = "",
                            FireClass = "",
                            EquipmentSystemID = systemId,
                            EquipmentSubCategoryID = subCategoryId,
                            CompanyID = csAppConfig.CompanyID
                        };
                        db.Equipment.Add(newEquipment);
                        db.SaveChanges();
                        existingEquipment.Add(newEquipment);
                        resolvedId = newEquipment.ID;
                        equipmentAdded++;
                    }

                    string position = a.Location ?? "";
                    // Matches on project, equipment and location, so the same catalogue item at
                    // two different locations gets two project rows, while a second analytics row
                    // for the same item at the same location adds nothing and its quantity is
                    // dropped.
                    bool alreadyLinked = db.ProjectEquipment.Any(pe =>
                        pe.ProjectID == projectId
                        && pe.EquipmentID == resolvedId
                        && (pe.Position ?? "") == position);

                    if (!alreadyLinked)
                    {
                        db.ProjectEquipment.Add(new ProjectEquipment
                        {
                            EquipmentID = resolvedId,
                            ProjectID = projectId,
                            Quantity = qty,
                            Position = position,
                            PoseNumber = "",
                            SillHeightAbFinishedDeck = "",
                            HasDrawing = false,
                            IsOrdered = false,
                            Source = "Analytics"
                        });
                        db.SaveChanges();
                        rowsAdded++;
                    }
            }
            }

            return (true, equipmentAdded, rowsAdded);
        }

        /// <summary>
        /// Remove multiple Equipment System records and their related records
        /// </summary> 
        /// <param name="equipmentSystemIds">list of Equipment System items by ID</param>
        internal static void deleteEquipmentSystemRecords(List<int> equipmentSystemIds)
        {
            if (equipmentSystemIds == null || equipmentSystemIds.Count == 0) return;

            using (var db = new scheduleClientEntities())
            {
                // Remove related project equipment and their links
                var projectEquipmentToRemove = db.ProjectEquipment.Where(eq => equipmentSystemIds.Contains(eq.Equipment.EquipmentSystemID)).ToList();

                var projectEquipmentIds = projectEquipmentToRemove.Select(pe => pe.ID).ToList();

                db.EquipmentLink.RemoveRange(
                    db.EquipmentLink.Where(el => el.SchedulerID.HasValue && projectEquipmentIds.Contains(el.SchedulerID.Value))
                );

                db.ProjectEquipment.RemoveRange(projectEquipmentToRemove);
                db.Equipment.RemoveRange(db.Equipment.Where(eq => equipmentSystemIds.Contains(eq.EquipmentSystemID)).ToList());
                db.EquipmentSystem.RemoveRange(db.EquipmentSystem.Where(eq => equipmentSystemIds.Contains(eq.ID)).ToList());

                // Remove all child sub category equipment record
                db.EquipmentSubCategory.RemoveRange(db.EquipmentSubCategory.Where(eq => equipmentSystemIds.Contains(eq.EquipmentSystemID)).ToList());
                
                db.SaveChanges();

            }

        }


        #endregion
    }
}
