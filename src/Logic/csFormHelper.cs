using System;
using System.Drawing;
using System.Windows.Forms;

namespace BraraVel.Logic
{
    static class csFormHelper
    {
        /// <summary>
        /// Centres the form on the working area of the screen under the mouse and shows it
        /// modeless. A form larger than that area keeps its top-left corner on screen.
        /// </summary>
        public static void ShowCentered(Form form)
        {
            Rectangle area = Screen.FromPoint(Cursor.Position).WorkingArea;
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(Math.Max(area.Left, area.Left + (area.Width - form.Width) / 2),
                                      Math.Max(area.Top, area.Top + (area.Height - form.Height) / 2));
            form.Show();
        }
    }
}
