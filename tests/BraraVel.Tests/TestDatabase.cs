using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BraraVel.Tests
{
    /// <summary>
    /// Fresh SQLite files made from the shipped SQL files, reached through the program's own
    /// App.config names (|DataDirectory| points at them), and the program's defaults. Also makes
    /// what a Windows machine has.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        public const string Trait = "db";
        public string Folder { get; }

        public TestDatabase()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            Directory.CreateDirectory(Path.Combine(home, ".mono/registry/CurrentUser/software/microsoft/windows/currentversion/run"));
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));

            Folder = Path.Combine(Path.GetTempPath(), "braravel-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            foreach (string name in new[] { "scheduleClient", "general", "analytics" })
            {
                string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", name + ".sql");
                if (File.Exists(script))
                    Execute(name, File.ReadAllText(script));
            }
            AppDomain.CurrentDomain.SetData("DataDirectory", Folder);

            // The program's static state starts from its defaults in every test.
            csAppConfig.CompanyID = 1;
            csAppConfig.companyDayWorkHour = 0;
            csAppConfig.ShowDurationInHours = false;
            csAppConfig.SpecialDays = new System.Collections.Generic.Dictionary<DateTime, Logic.csSpecialDay>();
            Properties.Settings.Default.Reset();
        }

        /// <summary>
        /// Runs SQL on one of the databases and returns its first value; parameters are @p0, @p1, …
        /// </summary>
        public object Scalar(string database, string sql, params object[] values)
        {
            using (var connection = new SQLiteConnection("data source=" + Path.Combine(Folder, database + ".db")))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    return command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Runs an INSERT on one of the databases and returns the new row's id.
        /// </summary>
        public int Insert(string database, string sql, params object[] values)
        {
            return Convert.ToInt32(Scalar(database, sql + "; SELECT last_insert_rowid()", values));
        }

        public void Execute(string database, string sql, params object[] values)
        {
            Scalar(database, sql, values);
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
