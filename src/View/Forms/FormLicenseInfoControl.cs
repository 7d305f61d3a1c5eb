using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using BraraVel.Logic.Handlers;

namespace BraraVel.View.Forms
{
    /// <summary>
    /// Checks this machine's licence for the scheduler; without a valid one it is the activation
    /// window: the UID to send to support, a box for the licence string and OK.
    /// </summary>
    class FormLicenseInfoControl : Form
    {
        internal const string Product = "ValvivelScheduler";

        internal static readonly string LicenseFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ValvivelSchedulerLicense", "license.lic");

        private readonly TextBox txtLicense;

        public FormLicenseInfoControl()
        {
            AppMessageBox.ApplyDialogLook(this, "ValvivelScheduler Activation");
            ClientSize = new Size(460, 210);
            AppMessageBox.AddDialogText(this, "Send this UID to support, then paste the license string you receive and press OK.", 20);
            Controls.Add(new Label { Text = "UID", Location = new Point(20, 99), AutoSize = true });
            Controls.Add(new TextBox { Text = Environment.MachineName, ReadOnly = true, Location = new Point(90, 96), Width = 350 });
            Controls.Add(new Label { Text = "License", Location = new Point(20, 133), AutoSize = true });
            txtLicense = new TextBox { Location = new Point(90, 130), Width = 350 };
            Controls.Add(txtLicense);

            int right = ClientSize.Width - 16;
            Button ok = AppMessageBox.AddDialogButton(this, "OK", DialogResult.OK, 90, true, ref right);
            ok.Click += (s, e) => activate(txtLicense.Text.Trim());
            AcceptButton = ok;
        }

        /// <summary>
        /// True once controlLicense has found a valid licence.
        /// </summary>
        internal static bool cert;

        /// <summary>
        /// Reads the licence file; without a valid licence in it, says so and opens the activation
        /// window.
        /// </summary>
        internal void controlLicense()
        {
            cert = File.Exists(LicenseFile) && find(File.ReadAllText(LicenseFile).Trim()) != null;
            if (cert)
                return;
            csLogHandler.msb("Your copy of this application is not activated", true);
            ShowDialog();
        }

        /// <summary>
        /// A valid licence string is stored in the licence file, its expiration date shown, and the
        /// program closes; it loads the licence when started again.
        /// </summary>
        private void activate(string licence)
        {
            License license = find(licence);
            if (license == null)
            {
                csLogHandler.msb("This license string is not valid for this UID!", true);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(LicenseFile));
            File.WriteAllText(LicenseFile, licence);
            csLogHandler.msb("Activated. The license expires on " + license.GenerateDate.AddDays(license.DurationInDays).ToShortDateString() +
                ". Start the application again.");
            Environment.Exit(0);
        }

        /// <summary>
        /// A licence string holds when it is the LicBase64 of an active row for this product and
        /// machine within its duration, and a valid signature, by the key in
        /// Resources.SchedulerLicenseVerify, of "UID|Product|GenerateDate|DurationInDays".
        /// </summary>
        private static License find(string licence)
        {
            try
            {
                string machine = Environment.MachineName;
                using (generalEntities db = new generalEntities())
                {
                    var rows = db.License.Where(l => l.Product == Product && l.UID == machine && l.isActive).ToList();
                    return rows.FirstOrDefault(l => l.LicBase64 == licence && DateTime.Now <= l.GenerateDate.AddDays(l.DurationInDays) && verify(l));
                }
            }
            catch (Exception)
            {
                // A missing database, row or key leaves the licence refused.
                return null;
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
