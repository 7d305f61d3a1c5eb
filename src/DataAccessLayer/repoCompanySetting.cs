/*
 * Reads and writes per-company settings kept as rows keyed by setting name and company id. Each
 * method opens its own database context and saves any change before it returns. The name is always
 * the enum member's text, so every lookup, insert and delete in a method uses the same key. The
 * boolean and single-string reads create a missing row from a default, so later reads find it. The
 * list methods treat all rows under one key as a single multi-valued setting, and
 * replaceCompanySettingStrings rewrites that setting as a whole.
 */
using System.Collections.Generic;
using System.Linq;
using BraraVel.Logic.Dto;
using BraraVel.Logic.Enums;
namespace BraraVel.DataAccessLayer
{
    class repoCompanySetting
    {
        /// <summary>
        /// Returns the stored boolean for this company. When no row exists, the app-config property
        /// with the same name supplies the default, which is inserted as a new row and returned, so
        /// the config is read only on the first call per company.
        /// </summary>
        internal static bool getCompanySetting(csEnum.CompanySettingsName enumName, int companyId)
        {
            using var dbContext = new scheduleClientEntities();
            var settingNameStr = enumName.ToString();
            var companySetting = 
                dbContext.CompanySetting.FirstOrDefault(r => r.Name == settingNameStr && r.CompanyID == companyId);
            
            if (companySetting != null)
                return companySetting.ValueBool.Value;

            var defaultAppConfigValue = csAppConfig.GetPropValue(settingNameStr);
                
            dbContext.CompanySetting.Add(new CompanySetting
            {
                CompanyID = companyId,
                Name = enumName.ToString(),
                ValueBool = (bool) defaultAppConfigValue
            });
            dbContext.SaveChanges();

            return (bool) defaultAppConfigValue;
        }

        /// <summary>
        /// Returns the stored string, or the caller's default when nothing is stored. A row with a
        /// value returns that value unchanged. A row whose ValueString is null gets the default
        /// written into it. With no row at all, a new row is created holding the default. If
        /// several rows share the key, whichever one FirstOrDefault finds decides the result.
        /// </summary>
        internal static string getCompanySettingString(csEnum.CompanySettingsName enumName, int companyId, string defaultValue)
        {
            using var dbContext = new scheduleClientEntities();

            var settingNameStr = enumName.ToString();

            var companySetting =
                dbContext.CompanySetting.FirstOrDefault(r => r.Name == settingNameStr && r.CompanyID == companyId);
            
            if (companySetting?.ValueString != null )
                return companySetting?.ValueString;
            
            if (companySetting != null)
            {
                companySetting.ValueString = defaultValue;
                dbContext.SaveChanges();
                return defaultValue;
            }

            dbContext.CompanySetting.Add(new CompanySetting
            {
                CompanyID = companyId,
                Name = settingNameStr,
                ValueString = defaultValue
            });
            dbContext.SaveChanges();

            return defaultValue;
        }

        /// <summary>
        /// Upserts the string: it overwrites ValueString on the matching row, or inserts a new row
        /// when none exists.
        /// </summary>
        internal static void updateCompanySettingsString(csEnum.CompanySettingsName enumName, int companyId, string newValue)
        {
            using var dbContext = new scheduleClientEntities();
            var settingNameStr = enumName.ToString();
            var companySetting =
                dbContext.CompanySetting.FirstOrDefault(r=>r.Name==settingNameStr&&r.CompanyID==companyId);
            
            if (companySetting != null)
            {
                companySetting.ValueString = newValue;
                dbContext.SaveChanges();
                return;
            }

            dbContext.CompanySetting.Add(new CompanySetting
            {
                CompanyID = companyId,
                Name = settingNameStr,
                ValueString = newValue
            });
            dbContext.SaveChanges();
        }
        internal static List<string> getCompanySettingStringList(csEnum.CompanySettingsName enumName, int companyId)
        {
            using var dbContext = new scheduleClientEntities();
            var settingNameStr = enumName.ToString();
           
            // Only rows with a non-null ValueString are returned, so a boolean row stored under
            // the same name adds nothing to the list; no ordering is applied.
            return dbContext.CompanySetting.Where(r => r.Name == settingNameStr && r.CompanyID == companyId && r.ValueString != null).Select(r => r.ValueString).ToList();
        }
        /// <summary>
        /// Deletes every row for this key and adds one row per value, and one SaveChanges call
        /// saves both the removals and the inserts. For example, three stored rows and values
        /// {"A","B"} leave exactly two rows. A null or empty sequence leaves none, and duplicate
        /// values each get their own row.
        /// </summary>
        internal static void replaceCompanySettingStrings(csEnum.CompanySettingsName enumName, int companyId,IEnumerable<string> values)
        {
            using var dbContext = new scheduleClientEntities();
            var settingNameStr = enumName.ToString();
            var companySettingValues =
                dbContext.CompanySetting.Where(r=>r.Name==settingNameStr&&r.CompanyID==companyId).ToList();
            if (companySettingValues.Count > 0)
            {
                dbContext.CompanySetting.RemoveRange(companySettingValues);
            }

            if (values != null)
            {
                foreach (var value in values)
                {
                    dbContext.CompanySetting.Add(new CompanySetting
                    {
                        CompanyID = companyId,
                        Name = settingNameStr,
                        ValueString = value
                    });
                }
            }
            dbContext.SaveChanges();
            
        }


        /// <summary>
        /// Works like updateCompanySettingsString but writes ValueBool, and an existing row's
        /// ValueString is left untouched.
        /// </summary>
        internal static void updateCompanySettings(csEnum.CompanySettingsName enumName, int companyId, bool newValue)
        {
            using var dbContext = new scheduleClientEntities();

            var settingNameStr = enumName.ToString();
            
            var companySetting =
                dbContext.CompanySetting.FirstOrDefault(r=>r.Name==settingNameStr&&r.CompanyID==companyId);

            if (companySetting != null)
            {
                companySetting.ValueBool = newValue;
                dbContext.SaveChanges();
                return;
            }

            dbContext.CompanySetting.Add(new CompanySetting
            {
                CompanyID = companyId,
                Name = enumName.ToString(),
                ValueBool = newValue
            });
            dbContext.SaveChanges();
        }
    }
}
