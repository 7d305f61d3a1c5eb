/*
 * Converts special days between stored strings and csSpecialDay objects keyed by date. There are
 * two stored shapes: a JSON array with the short keys d, n and h, written by Serialize, and pipe
 * lines of date, H or F flag and note, written by SerializeLines and read back by ParseLines.
 * Parse and ParseInto also accept bare dates. TurkishOfficialHolidays builds a year's holidays
 * from fixed Gregorian days plus lunar feasts placed with the Umm al-Qura calendar.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace BraraVel.Logic
{
    /// <summary>
    /// Reads and writes special working days.
    /// Accepts legacy <c>yyyy-MM-dd</c> lists and JSON <c>[{"d":"2026-12-31","n":"…","h":true}]</c>.
    /// </summary>
    internal static class csSpecialDays
    {
        /// <summary>
        /// Every date read or written uses this exact pattern with the invariant culture, so stored
        /// values don't depend on the machine's locale.
        /// </summary>
        private const string DateFmt = "yyyy-MM-dd";

        internal static Dictionary<DateTime, csSpecialDay> Parse(string raw)
        {
            var map = new Dictionary<DateTime, csSpecialDay>();
            if (string.IsNullOrWhiteSpace(raw))
                return map;

            string s = raw.Trim();
            // A leading bracket marks the text as JSON; any other text goes straight to the
            // date-list split below.
            if (s.StartsWith("["))
            {
                try
                {
                    var list = JsonConvert.DeserializeObject<List<Dto>>(s);
                    if (list != null)
                    {
                        foreach (var item in list)
                        {
                            // Entries without a date, or with one that doesn't match DateFmt, are
                            // skipped; a later entry for the same day replaces an earlier one.
                            if (item?.Date == null)
                                continue;
                            if (DateTime.TryParseExact(item.Date.Trim(), DateFmt, CultureInfo.InvariantCulture,
                                    DateTimeStyles.None, out DateTime d))
                            {
                                map[d.Date] = new csSpecialDay(d, item.Name, item.Half);
                            }
                        }
                    }

                    return map;
                }
                catch
                {
                    // Malformed JSON discards any partial result and falls through to the legacy
                    // split of the same text.
                    map.Clear();
                }
            }

            // Legacy lists may use semicolons or commas; each valid date becomes a full day with
            // no name, and invalid parts are ignored.
            foreach (var part in s.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (DateTime.TryParseExact(part.Trim(), DateFmt, CultureInfo.InvariantCulture, DateTimeStyles.None,
                        out DateTime d))
                {
                    map[d.Date] = new csSpecialDay(d, null, false);
                }
            }

            return map;
        }

        /// <summary>One database line: <c>yyyy-MM-dd|H|note</c> or <c>yyyy-MM-dd|F|note</c> (at most 100 characters).</summary>
        internal static string SerializeLine(csSpecialDay d)
        {
            // Pipes and semicolons in the note become spaces because ParseInto splits on both; a
            // stray one would cut the note or start a new entry.
            string name = (d.Name ?? "").Replace('|', ' ').Replace(';', ' ').Trim();
            string line = d.Date.ToString(DateFmt, CultureInfo.InvariantCulture) + "|" + (d.IsHalfDay ? "H" : "F") +
                          "|" + name;
            // The date and flag take 13 characters, so at most 87 characters of note survive the
            // 100-character cut.
            return line.Length <= 100 ? line : line.Substring(0, 100);
        }

        /// <summary>
        ///     One logical row per calendar day. Later row wins when two rows share the same date.
        ///     Separate grid rows get separate database rows (no shared <c>;</c> blob in one line).
        /// </summary>
        internal static List<string> SerializeLines(IEnumerable<csSpecialDay> days)
        {
            // Nulls are dropped, then grouping by day keeps the last entry in input order, so of
            // two rows with the same date the later one is kept; output is sorted by date.
            return (days ?? Enumerable.Empty<csSpecialDay>())
                .Where(x => x != null)
                .GroupBy(x => x.Date.Date)
                .Select(g => g.Last())
                .OrderBy(x => x.Date)
                .Select(SerializeLine)
                .ToList();
        }

        /// <summary>Reads one column value (split rows). Legacy JSON list and batch lines are both supported.</summary>
        internal static Dictionary<DateTime, csSpecialDay> ParseLines(IEnumerable<string> rows)
        {
            var map = new Dictionary<DateTime, csSpecialDay>();
            if (rows == null)
                return map;
            // Rows are merged into one map in order, so a later row for a date overrides an
            // earlier one.
            foreach (var r in rows)
                ParseInto(map, r);
            return map;
        }

        private static void ParseInto(Dictionary<DateTime, csSpecialDay> map, string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return;
            string s = raw.Trim();
            if (s.StartsWith("["))
            {
                foreach (var kv in Parse(s))
                    map[kv.Key] = kv.Value;
                return;
            }

            // Only semicolons separate entries here, unlike Parse, which also splits on commas.
            foreach (var part in s.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string item = part.Trim();
                if (item.IndexOf('|') >= 0)
                {
                    string[] p = item.Split('|');
                    if (DateTime.TryParseExact(p[0].Trim(), DateFmt, CultureInfo.InvariantCulture, DateTimeStyles.None,
                            out DateTime d))
                    {
                        // Any flag other than H (case-insensitive) means a full day, and a missing
                        // flag also means a full day.
                        bool half = p.Length > 1 && p[1].Trim().Equals("H", StringComparison.OrdinalIgnoreCase);
                        // Parts after the second pipe are joined back with pipes, so "date|F|a|b"
                        // keeps the note "a|b"; a blank note is stored as null.
                        string name = p.Length > 2
                            ? string.Join("|", p.Skip(2)).Trim()
                            : null;
                        map[d.Date] = new csSpecialDay(d, string.IsNullOrWhiteSpace(name) ? null : name, half);
                    }
                }
                else if (DateTime.TryParseExact(item, DateFmt, CultureInfo.InvariantCulture, DateTimeStyles.None,
                        out DateTime d2))
                {
                    map[d2.Date] = new csSpecialDay(d2, null, false);
                }
            }
        }

        /// <summary>Multi-day batch (single column fallback). Prefer <see cref="SerializeLines" /> for DB.</summary>
        internal static string Serialize(IEnumerable<csSpecialDay> days)
        {
            // Uses the same deduplication and ordering as SerializeLines, but the result is one
            // JSON array that Parse reads back.
            var list = (days ?? Enumerable.Empty<csSpecialDay>())
                .Where(x => x != null)
                .GroupBy(x => x.Date.Date)
                .Select(g => g.Last())
                .OrderBy(x => x.Date)
                .Select(x => new Dto
                {
                    Date = x.Date.ToString(DateFmt, CultureInfo.InvariantCulture), Name = x.Name, Half = x.IsHalfDay
                })
                .ToList();
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>Turkish official holidays with name + Bayram / Cumhuriyet half-day rules.</summary>
        internal static List<csSpecialDay> TurkishOfficialHolidays(int year)
        {
            var list = new List<csSpecialDay>
            {
                new csSpecialDay(new DateTime(year, 1, 1), "Yılbaşı", false),
                new csSpecialDay(new DateTime(year, 4, 23), "Ulusal Egemenlik ve Çocuk Bayramı", false),
                new csSpecialDay(new DateTime(year, 5, 1), "Emek ve Dayanışma Günü", false),
                new csSpecialDay(new DateTime(year, 5, 19), "Atatürk'ü Anma, Gençlik ve Spor Bayramı", false),
                new csSpecialDay(new DateTime(year, 7, 15), "Demokrasi ve Millî Birlik Günü", false),
                new csSpecialDay(new DateTime(year, 8, 30), "Zafer Bayramı", false),
                new csSpecialDay(new DateTime(year, 10, 28), "Cumhuriyet Bayramı Arifesi", true),
                new csSpecialDay(new DateTime(year, 10, 29), "Cumhuriyet Bayramı", false)
            };
            // Lunar days are appended after the fixed ones, so the list isn't in date order and
            // may repeat a day.
            var cal = new UmAlQuraCalendar();
            AddLunarBayram(list, year, cal, 10, 1, 3, "Ramazan Bayramı Arifesi", "Ramazan Bayramı");
            AddLunarBayram(list, year, cal, 12, 10, 4, "Kurban Bayramı Arifesi", "Kurban Bayramı");
            return list;
        }

        private static void AddLunarBayram(List<csSpecialDay> list, int gregYear, UmAlQuraCalendar cal,
            int hijriMonth, int eidDay, int fullDays, string eveName, string dayName)
        {
            // Any failure, such as a year outside the calendar's supported range, adds no lunar
            // days for this call, while the fixed holidays remain.
            try
            {
                // Every Hijri year the Gregorian year overlaps is tried, and only feasts whose
                // first day falls in gregYear are kept.
                int hBeg = cal.GetYear(new DateTime(gregYear, 1, 1));
                int hEnd = cal.GetYear(new DateTime(gregYear, 12, 31));
                for (int hy = hBeg; hy <= hEnd; hy++)
                {
                    DateTime eid;
                    try
                    {
                        // This throws for a day the calendar doesn't support, and that Hijri year
                        // is then skipped.
                        eid = cal.ToDateTime(hy, hijriMonth, eidDay, 0, 0, 0, 0);
                    }
                    catch
                    {
                        continue;
                    }

                    if (eid.Year != gregYear)
                        continue;
                    // The eve is a half day on the day before; its year isn't checked, so a feast
                    // starting on the year's first day puts its eve in the previous year.
                    var eveD = eid.AddDays(-1);
                    list.Add(new csSpecialDay(eveD, eveName, true));
                    // Full days are numbered from 1 in the name; with fullDays 3 they are the
                    // feast day and the two days after it.
                    for (int d = 0; d < fullDays; d++)
                        list.Add(new csSpecialDay(eid.AddDays(d), dayName + " (" + (d + 1) + ". gün)", false));
                }
            }
            catch
            {
                /* leave out on failure */
            }
        }

        /// <summary>
        /// Wire shape of the JSON format; the short keys must stay as they are for stored data to
        /// parse.
        /// </summary>
        private class Dto
        {
            [JsonProperty("d")]
            public string Date { get; set; }

            [JsonProperty("n")]
            public string Name { get; set; }

            [JsonProperty("h")]
            public bool Half { get; set; }
        }
    }
}
