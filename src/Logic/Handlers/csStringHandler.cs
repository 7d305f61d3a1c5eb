/*
 * Holds string and list-view helpers. SplitInParts lazily cuts a string into fixed-length chunks.
 * CopyListView copies a ListView's rows to the clipboard as tab-separated text and confirms with a
 * message box.
 */
using BraraVel.View.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BraraVel.Logic.Handlers
{
    internal static class csStringHandler
    {
        /// <summary>
        /// Being an iterator, the argument checks run only when enumeration starts.
        /// </summary>
        internal static IEnumerable<string> SplitInParts(this string s, int partLength)
        {
            if (s == null)
                throw new ArgumentNullException("s");
            if (partLength <= 0)
                throw new ArgumentException("Part length has to be positive.", "partLength");

            // The last chunk holds the remainder; e.g. "abcdefg" with 3 yields "abc", "def", "g",
            // and an empty string yields nothing.
            for (var i = 0; i < s.Length; i += partLength)
                yield return s.Substring(i, Math.Min(partLength, s.Length - i));
        }


        internal static void CopyListView(ListView listView)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var item in listView.Items)
            {
                var listViewItem = item as ListViewItem;

                if (listViewItem != null)
                {
                    foreach(ListViewItem.ListViewSubItem subItem in listViewItem.SubItems)
                    {
                        // Every cell, including the last, is followed by a tab.
                        sb.Append(subItem.Text + "\t");
                    }
                }

                // One line break per item.
                sb.AppendLine();

            }

            Clipboard.SetDataObject(sb.ToString());
            AppMessageBox.Show("Table copied!", "ValvivelScheduler");

        }
    }
}
