/*
 * Reads equipment rows from the first worksheet of an Excel file and matches each row against
 * equipment systems, subcategories and equipment loaded through repoEquipment. Any of these three
 * that is not found is created in memory with a negative temporary ID and appended to its list, so
 * later rows reuse it. Each kept row also yields a ProjectEquipment for the given project. The
 * method returns the four lists, and the finally block releases the Excel COM objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraVel.DataAccessLayer;
using Excel = Microsoft.Office.Interop.Excel;


namespace BraraVel.Logic.Handlers
{
    internal partial class csExcelHandler
    {
        /// <summary>
        /// The returned equipment, system and subcategory lists hold the loaded records plus the
        /// appended new ones, while the ProjectEquipment list holds only records built from this
        /// file.
        /// </summary>
        internal static (List<Equipment>, List<ProjectEquipment>, List<EquipmentSystem>, List<EquipmentSubCategory>) GetEquipmentFromFile(string filePath, int companyId, int projectId)
        {
            Excel.Application excelApp = new Excel.Application();
            // These start as null so they are definitely assigned when finally runs, even if Open
            // or the sheet lookup throws first.
            Excel.Workbook workbook = null;
            Excel._Worksheet worksheet = null;
            Excel.Range range = null;
            try
            {
                workbook = excelApp.Workbooks.Open(filePath);
                // Excel collections are 1-based, so index 1 is the first sheet.
                worksheet = (Excel._Worksheet)workbook.Sheets[1];
                // Every cell of the sheet, so rows and columns count from A1, as Find's row does.
                range = worksheet.Cells;

                // Searching backwards by rows for any value gives the last row that has content, so
                // trailing formatted but empty rows are not read. On a sheet with no values, Find
                // returns null and no row is read.
                int rowCount = worksheet.Cells.Find("*", Type.Missing, Type.Missing, Type.Missing,
                    Excel.XlSearchOrder.xlByRows, Excel.XlSearchDirection.xlPrevious, false, Type.Missing, Type.Missing)?.Row ?? 0;

                // DB State Loading
                var dbEquipments = repoEquipment.getAllEquipments();
                var projectEquipments = new List<ProjectEquipment>();
                var dbSystems = repoEquipment.getAllEquipmentSystem();
                var dbSubCategories = repoEquipment.getAllSubEquipmentSystem();

                // Negative ID counters for new records
                int tempSystemId = -1;
                int tempSubId = -1;
                int tempEqId = -1;

                // Row 1 is the header, so data starts at row 2; when rowCount is 0 or 1 the loop
                // body never runs.
                for (int i = 2; i <= rowCount; i++)
                {
                    // An empty cell has a null Value2, which becomes an empty string before Trunc.
                    string category = Trunc(range.Cells[i, 1]?.Value2?.ToString() ?? "");
                    string subCategory = Trunc(range.Cells[i, 2]?.Value2?.ToString() ?? "");
                    string pose = Trunc(range.Cells[i, 3]?.Value2?.ToString() ?? "");
                    string generalDescription = Trunc(range.Cells[i, 4]?.Value2?.ToString() ?? "");
                    string position = Trunc(range.Cells[i, 5]?.Value2?.ToString() ?? "");
                    int quantity = TryParseInt(range.Cells[i, 6]?.Value2);
                    // Rows with a quantity of 0 are skipped before any system, subcategory or
                    // equipment is resolved, so they create no records.
                    if (quantity == 0)
                        continue;
                    string brand = Trunc(range.Cells[i, 7]?.Value2?.ToString() ?? "");
                    string model = Trunc(range.Cells[i, 8]?.Value2?.ToString() ?? "");
                    string notes = Trunc(range.Cells[i, 9]?.Value2?.ToString() ?? "");
                    string heightSill = Trunc(range.Cells[i, 10]?.Value2?.ToString() ?? "");
                    string watertightness = Trunc(range.Cells[i, 11]?.Value2?.ToString() ?? "");
                    string clearOpeningHxB = Trunc(range.Cells[i, 12]?.Value2?.ToString() ?? "");
                    string cutoutHxB = Trunc(range.Cells[i, 13]?.Value2?.ToString() ?? "");
                    string fireClass = Trunc(range.Cells[i, 14]?.Value2?.ToString() ?? "");
                    bool hasDrawing = TryParseBool(range.Cells[i, 15]?.Value2);
                    bool isOrdered = TryParseBool(range.Cells[i, 16]?.Value2);
                    string weight = Trunc(range.Cells[i, 17]?.Value2?.ToString() ?? "");

                    // A blank description falls back to the subcategory name, and equipment is
                    // matched on that name below.
                    if (string.IsNullOrWhiteSpace(generalDescription))
                        generalDescription = subCategory;

                    // 1. Resolve System (In-Memory)
                    var dbSystem = dbSystems.FirstOrDefault(e => e.Name?.ToLower() == category.ToLower());
                    if (dbSystem == null)
                    {
                        // The post-decrement assigns the current counter value and then lowers it,
                        // so the first new system gets -1 and the second gets -2.
                        dbSystem = new EquipmentSystem { ID = tempSystemId--, Name = category, CompanyID = companyId };
                        dbSystems.Add(dbSystem);
                    }

                    // 2. Resolve SubCategory (In-Memory), among the resolved system's own
                    var dbSubCategory = dbSubCategories.FirstOrDefault(sc => sc.EquipmentSystemID == dbSystem.ID && sc.Name?.ToLower() == subCategory.ToLower());
                    if (dbSubCategory == null)
                    {
                        // A new subcategory is linked to the system resolved for its row; the same
                        // name under a different category becomes a subcategory of that category.
                        dbSubCategory = new EquipmentSubCategory { ID = tempSubId--, Name = subCategory, EquipmentSystemID = dbSystem.ID };
                        dbSubCategories.Add(dbSubCategory);
                    }

                    // 3. Resolve Equipment Master (In-Memory)
                    var dbEquipment = dbEquipments.FirstOrDefault(e => e.GeneralDescription?.ToLower() == generalDescription.ToLower());
                    if (dbEquipment == null)
                    {
                        // The new equipment points to the resolved system and subcategory IDs,
                        // which are negative when those records were also created during this
                        // import.
                        dbEquipment = new Equipment
                        {
                            ID = tempEqId--,
                            GeneralDescription = generalDescription,
                            Brand = brand,
                            Model = model,
                            Notes = notes,
                            CompanyID = companyId,
                            EquipmentSystemID = dbSystem.ID,
                            EquipmentSubCategoryID = dbSubCategory.ID,
                            Watertightness = watertightness,
                            ClearOpeningHxB = clearOpeningHxB,
                            CutoutHxB = cutoutHxB,
                            FireClass = fireClass,
                            Weight = weight
                        };
                        dbEquipments.Add(dbEquipment);
                    }

                    // 4. Add ProjectEquipment Record
                    projectEquipments.Add(new ProjectEquipment
                    {
                        EquipmentID = dbEquipment.ID,
                        Quantity = quantity,
                        PoseNumber = pose,
                        Position = position,
                        SillHeightAbFinishedDeck = heightSill,
                        HasDrawing = hasDrawing,
                        IsOrdered = isOrdered,
                        ProjectID = projectId
                    });
                }

                // The return inside try still runs the finally block, so Excel is released before
                // the caller receives the lists.
                return (dbEquipments, projectEquipments, dbSystems, dbSubCategories);
            }
            finally
            {
                // Excel and its COM objects are released on every exit, an exception included.
                releaseCOM(range, worksheet, workbook, excelApp);
            }
        }
    }
}
