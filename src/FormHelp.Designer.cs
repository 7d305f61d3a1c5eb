using System.Drawing;
using System.Windows.Forms;
using BraraVel.Logic;

namespace BraraVel
{
    partial class FormHelp
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1120, 720);
            this.MinimumSize = new Size(860, 560);
            this.Name = "FormHelp";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "ValvivelScheduler - Help";
            this.KeyPreview = true;
            this.ResumeLayout(false);
        }
    }
}
