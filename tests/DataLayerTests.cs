/*
 * Checks the data layer and settings against a fresh SQLite file in the temp folder: storing,
 * updating and reading settings, reading a row written behind the settings object, listing and
 * dropping tables, error capture, quoting and parsing. All tests share the one Database.Instance
 * and its file, which is why the assembly turns off parallel test runs.
 */
using System;
using System.IO;
using TodoSoftware.DataLayer;
using TodoSoftware.Settings;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TodoSoftware.Tests
{
    public class DataLayerTests
    {
        /// <summary>
        /// Runs before any test here touches Database, so Instance opens this file; deleting it
        /// lets the constructor create tblSetting anew.
        /// </summary>
        static DataLayerTests()
        {
            Database.FileName = Path.Combine(Path.GetTempPath(), "TodoSoftware.Tests.db");
            File.Delete(Database.FileName);
        }

        [Fact]
        public void SettingIsStoredUpdatedAndReadBack()
        {
            DatabaseSettings.Instance["Colour"] = SettingValue.Parse("String", "red");
            DatabaseSettings.Instance["Colour"] = SettingValue.Parse("String", "blue");

            Assert.Equal("blue", DatabaseSettings.Instance["Colour"].ToString());
            Assert.Equal("blue", Database.Instance.Scalar("SELECT settingvalue FROM tblSetting WHERE settingname = 'Colour'"));
            // Expects one row, not two, after both assignments, with created filled in; SQLite's
            // COUNT comes back as a 64-bit integer, hence 1L.
            Assert.Equal(1L, Database.Instance.Scalar("SELECT COUNT(*) FROM tblSetting WHERE settingname = 'Colour' AND created IS NOT NULL"));
        }

        [Fact]
        public void SettingStoredBehindTheCacheIsReadAndReleased()
        {
            DatabaseSettings settings = DatabaseSettings.Instance;
            Assert.True(Database.Instance.Execute("INSERT INTO tblSetting (settingname, typecode, settingvalue) VALUES ('Retries', 'Int32', '3')"));
            Assert.True(Database.Instance.Execute("CREATE TABLE tblAfterRead (id INTEGER)"));

            SettingValue value = settings["Retries"];

            Assert.Equal("Int32", value.TypeCode);
            Assert.Equal("3", value.ToString());
            // SQLite refuses to drop a table while a reader on the connection is still open, so
            // true here shows that the read of Retries closed its reader.
            Assert.True(DatabaseSchema.TableDrop("tblAfterRead"));
        }

        [Fact]
        public void UnknownSettingThrows()
        {
            Assert.Throws<ApplicationException>(() => DatabaseSettings.Instance["NoSuchSetting"]);
        }

        [Fact]
        public void TablesAreListedAndOneWithAQuoteDropped()
        {
            Assert.True(Database.Instance.Execute("CREATE TABLE \"odd\"\"name\" (id INTEGER)"));

            Assert.True(DatabaseSchema.ReadSchemaTables());
            Assert.Contains("tblSetting", DatabaseSchema.Tables);
            Assert.Contains("odd\"name", DatabaseSchema.Tables);

            // The name holds a double quote, so TableDrop has to quote the identifier itself for
            // this to succeed.
            Assert.True(DatabaseSchema.TableDrop("odd\"name"));
            DatabaseSchema.ReadSchemaTables();
            Assert.DoesNotContain("odd\"name", DatabaseSchema.Tables);
        }

        [Fact]
        public void FailingExecuteReturnsFalseAndKeepsItsError()
        {
            Assert.False(Database.Instance.Execute("SELECT * FROM tblMissing"));
            Assert.Contains("tblMissing", Database.Instance.SqlException.Message);
        }

        [Fact]
        public void QuoteDoublesQuotes()
        {
            Assert.Equal("'it''s'", Database.Quote("it's"));
        }

        [Fact]
        public void ParseRefusesTextThatDoesNotFitItsType()
        {
            Assert.Throws<FormatException>(() => SettingValue.Parse("Int32", "abc"));
        }
    }
}
