/*
 * Stores one named setting for a company, holding a nullable boolean or a string value, linked to
 * its company.
 */
namespace BraraVel
{
    using System;
    
    public class CompanySetting
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public Nullable<bool> ValueBool { get; set; }
        public int CompanyID { get; set; }
        public string ValueString { get; set; }
    
        public virtual Company Company { get; set; }
    }
}
