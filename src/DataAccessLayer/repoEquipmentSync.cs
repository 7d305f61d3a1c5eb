using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BraraVel.DataAccessLayer
{
    /// <summary>
    /// Keeps project equipment in step with ValvivelAnalytics: new scheduler rows go up as Pending
    /// weight items on the linked yacht, and catalog edits are mirrored to the linked items. Both
    /// run after the scheduler save, which an Analytics outage never undoes: both show their
    /// failure to the user.
    /// </summary>
    internal static class repoEquipmentSync
    {
        /// <summary>
        /// Adds a Pending WeightInfo on the yacht linked to the project for each given
        /// ProjectEquipment row, and an EquipmentLink from the row to it; a row whose item and
        /// brand match a WeightInfo already on that yacht is linked to it instead (adopted, as the
        /// help topic "analytics-sync" says). A project without a linked yacht is left alone.
        /// </summary>
        internal static void PushNewSchedulerItemsToAnalytics(int schedulerProjectId, List<int> projectEquipmentIds)
        {
            try
            {
                var link = repoProjectLink.GetLinkForProject(schedulerProjectId);
                if (link == null || !link.WeightID.HasValue) return;

                using (var db = new scheduleClientEntities())
                using (var analytics = new analyticsEntities())
                {
                    var rows = db.ProjectEquipment.Where(pe => projectEquipmentIds.Contains(pe.ID)).ToList();
                    var subCategories = analytics.SubCategory.ToList();
                    var yachtItems = analytics.WeightInfo.Where(w => w.YachtID == link.WeightID.Value).ToList();
                    var items = new List<WeightInfo>();
                    foreach (var pe in rows)
                    {
                        var existing = yachtItems.FirstOrDefault(w => w.Item == pe.Equipment.GeneralDescription && w.Brand == pe.Equipment.Brand);
                        if (existing != null)
                        {
                            items.Add(existing);
                            continue;
                        }
                        double? unitWeight = ParseWeight(pe.Equipment.Weight);
                        items.Add(analytics.WeightInfo.Add(new WeightInfo
                        {
                            YachtID = link.WeightID.Value,
                            Item = pe.Equipment.GeneralDescription,
                            Brand = pe.Equipment.Brand,
                            Category = pe.Equipment.EquipmentSystem.Name,
                            SubCategoryID = SubCategoryId(subCategories, db.EquipmentSubCategory.Find(pe.Equipment.EquipmentSubCategoryID)?.Name),
                            Location = pe.Position,
                            Quantity = pe.Quantity,
                            UnitWeight = unitWeight,
                            Weight = (unitWeight ?? 0) * pe.Quantity,
                            Status = "Pending",
                            LastEdit = DateTime.Now
                        }));
                    }
                    analytics.SaveChanges();

                    for (int i = 0; i < rows.Count; i++)
                        db.EquipmentLink.Add(new EquipmentLink { SchedulerID = rows[i].ID, WeightID = items[i].ID });
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                BraraVel.Logic.Handlers.csLogHandler.msb(
                    "Scheduler item(s) saved, but the new item(s) could not be added to Analytics: " + (ex.InnerException?.Message ?? ex.Message), false);
            }
        }

        /// <summary>
        /// Mirrors saved catalog edits (item, brand, category, sub-category, weight) to the
        /// WeightInfo linked to each edit's project equipment row; edits without a link are skipped.
        /// </summary>
        internal static void UpdateLinkedWeightInfo(List<repoEquipment.EquipmentEditInfo> edits)
        {
            try
            {
                var linked = repoEquipment.GetLinkedWeightIds(edits.Select(ed => ed.ProjectEquipmentId).ToList());
                if (linked.Count == 0) return;

                using (var analytics = new analyticsEntities())
                {
                    var subCategories = analytics.SubCategory.ToList();
                    foreach (var ed in edits)
                    {
                        if (ed?.Equipment == null || !linked.TryGetValue(ed.ProjectEquipmentId, out int weightId)) continue;
                        var item = analytics.WeightInfo.Find(weightId);
                        if (item == null) continue;

                        double? unitWeight = ParseWeight(ed.Equipment.Weight);
                        item.Item = ed.Equipment.GeneralDescription;
                        item.Brand = ed.Equipment.Brand;
                        item.Category = ed.CategoryName;
                        item.SubCategoryID = SubCategoryId(subCategories, ed.SubCategoryName);
                        item.UnitWeight = unitWeight;
                        item.Weight = (unitWeight ?? 0) * (item.Quantity ?? 1);
                        item.LastEdit = DateTime.Now;
                    }
                    analytics.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                BraraVel.Logic.Handlers.csLogHandler.msb(
                    "Equipment details saved, but the linked Analytics item(s) could not be updated: " + (ex.InnerException?.Message ?? ex.Message), false);
            }
        }

        /// <summary>
        /// The catalog weight is free text; a number in it is read with the invariant culture,
        /// anything else gives null.
        /// </summary>
        private static double? ParseWeight(string weight)
        {
            return double.TryParse(weight, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : (double?)null;
        }

        /// <summary>
        /// The sub-category of the list with the same name (matched as NormalizeCatalogName does), or null.
        /// </summary>
        private static int? SubCategoryId(List<SubCategory> subCategories, string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return null;
            string key = repoEquipment.NormalizeCatalogName(name);
            return subCategories.FirstOrDefault(s => repoEquipment.NormalizeCatalogName(s.Name) == key)?.ID;
        }
    }
}
