using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace BraraVel.View.Forms
{
    /// <summary>
    /// Checks this machine's licence for the scheduler in the general database.
    /// </summary>
    class FormLicenseInfoControl : Form
    {
        internal const string Product = "ValvivelScheduler";

        /// <summary>
        /// True once controlLicense has found a valid licence.
        /// </summary>
        internal static bool cert;

        /// <summary>
        /// A licence holds when an active row for this product and machine is within its duration
        /// and its LicBase64 is a valid signature, by the key in Resources.SchedulerLicenseVerify,
        /// of "UID|Product|GenerateDate|DurationInDays".
        /// </summary>
        internal void controlLicense()
        {
            cert = false;
            try
            {
                string machine = Environment.MachineName;
                using (generalEntities db = new generalEntities())
                {
                    var rows = db.License.Where(l => l.Product == Product && l.UID == machine && l.isActive).ToList();
                    cert = rows.Any(l => DateTime.Now <= l.GenerateDate.AddDays(l.DurationInDays) && verify(l));
                }
            }
            catch (Exception)
            {
                // A missing database, row or key leaves the licence refused.
                cert = false;
            }
        }

        private static bool verify(License license)
        {
            string data = license.UID + "|" + license.Product + "|" +
                license.GenerateDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "|" + license.DurationInDays;
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportCspBlob(Properties.Resources.SchedulerLicenseVerify);
                return rsa.VerifyData(Encoding.UTF8.GetBytes(data), new SHA256CryptoServiceProvider(),
                    Convert.FromBase64String(license.LicBase64));
            }
        }
    }
}
