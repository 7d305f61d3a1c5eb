// Stand-in for Microsoft.Toolkit.Uwp.Notifications (Windows toast notifications; the notification
// centre is a host that isn't here, and the package's net48 dependency isn't served).
// Show() writes the toast's texts to standard output, one a line, then its arguments as the
// toast's launch string (key=value pairs joined by ';').

using System;
using System.Collections.Generic;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public class ToastContentBuilder
    {
        private readonly List<string> arguments = new List<string>();
        private readonly List<string> texts = new List<string>();

        public ToastContentBuilder AddArgument(string key, string value)
        {
            arguments.Add(key + "=" + value);
            return this;
        }

        public ToastContentBuilder AddArgument(string key, int value)
        {
            return AddArgument(key, value.ToString());
        }

        public ToastContentBuilder AddText(string text)
        {
            texts.Add(text);
            return this;
        }

        public void Show()
        {
            foreach (string text in texts)
                Console.WriteLine(text);
            Console.WriteLine(string.Join(";", arguments));
        }
    }
}
