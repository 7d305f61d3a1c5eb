/*
 * Shows modal messages and yes/no questions through AppMessageBox. Each dialog is owned by a
 * temporary centered, topmost form, so it opens above other windows, and that form is disposed
 * once the dialog closes.
 */
using BraraVel.View.Forms;
using System.Windows.Forms;


namespace BraraVel.Logic.Handlers
{
    class csLogHandler
    {

        /// <summary>
        /// isAlert adds an explicit OK button and a warning icon; otherwise only the message and
        /// caption are passed.
        /// </summary>
        internal static void msb(string message, bool isAlert = false)
        {
            if (isAlert)
            {
                using var topMostFormAlert = new Form { StartPosition = FormStartPosition.CenterScreen, TopMost = true };

                AppMessageBox.Show(topMostFormAlert, message, "ValvivelScheduler", MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            else
            {
                using var topMostForm = new Form {StartPosition = FormStartPosition.CenterScreen, TopMost = true};
                
                AppMessageBox.Show(topMostForm, message,"ValvivelScheduler");
            }
        }

        internal static DialogResult ask(string question)
        {
            using var topMostForm = new Form { StartPosition = FormStartPosition.CenterScreen,TopMost = true};

            return AppMessageBox.Show(topMostForm, question, "ValvivelScheduler", MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);
        }
    }
}
