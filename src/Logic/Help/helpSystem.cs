/*
 * Holds help content as topics made of typed blocks. HelpTopicBuilder creates one HelpTopic and
 * appends one HelpBlock per fluent call, so blocks keep the call order. A finished topic can be
 * rendered by ToPlainText, which walks the blocks in order and formats each by its kind. It can
 * also be searched through SearchBlob, a lowercase string of all its text that is built once and
 * then cached.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BraraVel.Logic.Help
{
    /// <summary>
    /// Each kind decides which HelpBlock members carry the content and how ToPlainText formats it.
    /// Related has no case in ToPlainText, so it adds nothing to the plain text, though its items
    /// still go into SearchBlob.
    /// </summary>
    public enum HelpBlockKind
    {
        Section,
        SubSection,
        Paragraph,
        Bullets,
        Steps,
        Table,
        Fields,
        Tip,
        Note,
        Warning,
        Rule,
        Divider,
        Related
    }

    /// <summary>
    /// Text is used by the single-text kinds, Items by Bullets, Steps and Related, Headers and Rows
    /// by Table, and Rows alone by Fields.
    /// </summary>
    public class HelpBlock
    {
        public HelpBlockKind Kind { get; set; }
        public string Text { get; set; }
        public List<string> Items { get; set; }
        public List<string> Headers { get; set; }
        public List<string[]> Rows { get; set; }

        /// <summary>
        /// All three lists start empty rather than null, because ToPlainText and SearchBlob iterate
        /// them for every block without checking.
        /// </summary>
        public HelpBlock()
        {
            Items = new List<string>();
            Headers = new List<string>();
            Rows = new List<string[]>();
        }
    }

    public class HelpTopic
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public string Category { get; set; }
        public string Keywords { get; set; }
        public List<HelpBlock> Blocks { get; set; }

        /// <summary>
        /// Cache for SearchBlob; null until the first read.
        /// </summary>
        private string _blob;

        public HelpTopic()
        {
            Blocks = new List<HelpBlock>();
        }

        public string ToPlainText()
        {
            var sb = new StringBuilder();
            sb.AppendLine(Title);
            // The underline is at least four characters long: a title "Go" gets "====", and a
            // ten-character title gets ten.
            sb.AppendLine(new string('=', Math.Max(4, Title.Length)));
            if (!string.IsNullOrEmpty(Summary))
                sb.AppendLine(Summary);
            sb.AppendLine();

            foreach (var blk in Blocks)
            {
                switch (blk.Kind)
                {
                    case HelpBlockKind.Section:
                        sb.AppendLine();
                        // Markers are stripped before measuring, so the dashed underline matches
                        // the visible heading; for example, "**Setup**" prints as SETUP over five
                        // dashes.
                        sb.AppendLine(Strip(blk.Text).ToUpperInvariant());
                        sb.AppendLine(new string('-', Math.Max(4, Strip(blk.Text).Length)));
                        break;
                    case HelpBlockKind.SubSection:
                        sb.AppendLine();
                        sb.AppendLine(Strip(blk.Text));
                        break;
                    case HelpBlockKind.Paragraph:
                        sb.AppendLine(Strip(blk.Text));
                        sb.AppendLine();
                        break;
                    case HelpBlockKind.Bullets:
                        foreach (var it in blk.Items)
                            sb.AppendLine("  - " + Strip(it));
                        sb.AppendLine();
                        break;
                    case HelpBlockKind.Steps:
                        // Numbering starts at 1, so three items print as 1., 2. and 3.
                        for (int i = 0; i < blk.Items.Count; i++)
                            sb.AppendLine("  " + (i + 1) + ". " + Strip(blk.Items[i]));
                        sb.AppendLine();
                        break;
                    case HelpBlockKind.Table:
                    case HelpBlockKind.Fields:
                        // Fields blocks have no headers, so only their label/text rows print;
                        // cells are tab-separated and each line is indented two spaces.
                        if (blk.Headers.Count > 0)
                            sb.AppendLine("  " + string.Join("\t", Array.ConvertAll(blk.Headers.ToArray(), Strip)));
                        foreach (var row in blk.Rows)
                            sb.AppendLine("  " + string.Join("\t", Array.ConvertAll(row, Strip)));
                        sb.AppendLine();
                        break;
                    case HelpBlockKind.Tip:
                        sb.AppendLine("  TIP: " + Strip(blk.Text));
                        sb.AppendLine();
                        break;
                    case HelpBlockKind.Note:
                        sb.AppendLine("  NOTE: " + Strip(blk.Text));
                        sb.AppendLine();
                        break;
                    case HelpBlockKind.Warning:
                        sb.AppendLine("  CAUTION: " + Strip(blk.Text));
                        sb.AppendLine();
                        break;
                    case HelpBlockKind.Rule:
                        sb.AppendLine("  RULE: " + Strip(blk.Text));
                        sb.AppendLine();
                        break;
                    case HelpBlockKind.Divider:
                        // A divider is a fixed 40-dash line with no blank line after it.
                        sb.AppendLine(new string('-', 40));
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Removes every "**" and backtick and leaves the rest as is; null or empty input gives an
        /// empty string, so callers can concatenate the result or read its Length without a null
        /// check.
        /// </summary>
        private static string Strip(string s)
        {
            if (string.IsNullOrEmpty(s)) return string.Empty;
            return s.Replace("**", string.Empty).Replace("`", string.Empty);
        }

        public string SearchBlob
        {
            get
            {
                // The string is built on the first read only; blocks or properties changed
                // afterwards are not reflected, because the cached string is returned.
                if (_blob != null) return _blob;
                var sb = new StringBuilder();
                // Null members such as a missing Summary append nothing, leaving just the
                // separating space.
                sb.Append(Title).Append(' ').Append(Summary).Append(' ')
                  .Append(Keywords).Append(' ').Append(Category).Append(' ');
                foreach (var blk in Blocks)
                {
                    sb.Append(blk.Text).Append(' ');
                    foreach (var it in blk.Items) sb.Append(it).Append(' ');
                    foreach (var h in blk.Headers) sb.Append(h).Append(' ');
                    foreach (var r in blk.Rows)
                        foreach (var c in r) sb.Append(c).Append(' ');
                }
                // Lowercased with the invariant culture, so the result does not depend on the
                // current culture.
                _blob = sb.ToString().ToLowerInvariant();
                return _blob;
            }
        }
    }

    /// <summary>
    /// Every method appends one block to the same topic and returns the builder, so calls chain in
    /// reading order.
    /// </summary>
    public class HelpTopicBuilder
    {
        private readonly HelpTopic _t;

        public HelpTopicBuilder(string id, string category, string title, string summary, string keywords = null)
        {
            // A null keywords argument becomes an empty string; the other arguments are stored as
            // given.
            _t = new HelpTopic
            {
                Id = id,
                Category = category,
                Title = title,
                Summary = summary,
                Keywords = keywords ?? string.Empty
            };
        }

        /// <summary>
        /// Returns the live topic, so builder calls made after reading it still change it.
        /// </summary>
        public HelpTopic Topic { get { return _t; } }

        private HelpTopicBuilder Add(HelpBlock b) { _t.Blocks.Add(b); return this; }

        public HelpTopicBuilder H2(string text)
        {
            return Add(new HelpBlock { Kind = HelpBlockKind.Section, Text = text });
        }

        public HelpTopicBuilder H3(string text)
        {
            return Add(new HelpBlock { Kind = HelpBlockKind.SubSection, Text = text });
        }

        public HelpTopicBuilder P(string text)
        {
            return Add(new HelpBlock { Kind = HelpBlockKind.Paragraph, Text = text });
        }

        public HelpTopicBuilder Bullets(params string[] items)
        {
            var b = new HelpBlock { Kind = HelpBlockKind.Bullets };
            b.Items.AddRange(items);
            return Add(b);
        }

        public HelpTopicBuilder Steps(params string[] items)
        {
            var b = new HelpBlock { Kind = HelpBlockKind.Steps };
            b.Items.AddRange(items);
            return Add(b);
        }

        /// <summary>
        /// Arguments are taken as label/text pairs, each becoming a two-cell row; an odd last label
        /// is dropped, so five arguments give two rows.
        /// </summary>
        public HelpTopicBuilder Fields(params string[] labelThenText)
        {
            var b = new HelpBlock { Kind = HelpBlockKind.Fields };
            for (int i = 0; i + 1 < labelThenText.Length; i += 2)
                b.Rows.Add(new[] { labelThenText[i], labelThenText[i + 1] });
            return Add(b);
        }

        /// <summary>
        /// Headers and rows are stored as given; nothing checks that row lengths match the header
        /// count.
        /// </summary>
        public HelpTopicBuilder Table(string[] headers, params string[][] rows)
        {
            var b = new HelpBlock { Kind = HelpBlockKind.Table };
            b.Headers.AddRange(headers);
            b.Rows.AddRange(rows);
            return Add(b);
        }

        public HelpTopicBuilder Tip(string text)
        {
            return Add(new HelpBlock { Kind = HelpBlockKind.Tip, Text = text });
        }

        public HelpTopicBuilder Note(string text)
        {
            return Add(new HelpBlock { Kind = HelpBlockKind.Note, Text = text });
        }

        public HelpTopicBuilder Warn(string text)
        {
            return Add(new HelpBlock { Kind = HelpBlockKind.Warning, Text = text });
        }

        public HelpTopicBuilder RuleBox(string text)
        {
            return Add(new HelpBlock { Kind = HelpBlockKind.Rule, Text = text });
        }

        public HelpTopicBuilder Divider()
        {
            return Add(new HelpBlock { Kind = HelpBlockKind.Divider });
        }

        /// <summary>
        /// Stores the topic IDs as items; ToPlainText prints nothing for this block.
        /// </summary>
        public HelpTopicBuilder Related(params string[] topicIds)
        {
            var b = new HelpBlock { Kind = HelpBlockKind.Related };
            b.Items.AddRange(topicIds);
            return Add(b);
        }
    }
}
