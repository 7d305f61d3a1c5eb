/*
 * Keeps a company's logo as a byte array in the Serialized table, in the row named CompanyLogo for
 * that company ID. Saving updates that row if present and inserts one otherwise, and reads find it
 * by the same company ID and name.
 */
using System.Linq;
using BraraVel.Logic;

namespace BraraVel.DataAccessLayer
{
    class repoSerialized
    {
        internal static Serialized GetCompanyLogo(int companyId)
        {
            using (var sce = new scheduleClientEntities())
            {
                // Null when the company has no logo row.
                return sce.Serialized
                  .FirstOrDefault(x => x.CompanyID == companyId && x.Name == "CompanyLogo");
            }
        }

        internal static void SaveOrUpdateCompanyLogo(int companyId, byte[] data)
        {
            using (var sce = new scheduleClientEntities())
            {
                var serialized = sce.Serialized
                                    .FirstOrDefault(x => x.CompanyID == companyId && x.Name == "CompanyLogo");

                if (serialized != null)
                {
                    serialized.Data = data;
                }
                else
                {
                    sce.Serialized.Add(new Serialized
                    {
                        CompanyID = companyId,
                        Name = "CompanyLogo",
                        Data = data
                    });
                }

                // A single save writes either the update or the insert.
                sce.SaveChanges();
            }
        }
    }
}
