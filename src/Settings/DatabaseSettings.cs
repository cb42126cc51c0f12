/*
 * Caches application settings by name in memory, backed by the tblSetting table. One instance is
 * created on the first Instance access, and its constructor loads every row, parsing each type
 * code and text through SettingValue.Parse. Reading a name missing from the cache queries that one
 * row, caches it and returns it; if no row comes back, it throws ApplicationException. Writing
 * stores the value in the cache first, then inserts or updates the row, depending on whether a
 * SELECT finds the name. Errors during the initial load are shown in a message box instead of
 * being thrown, and whatever rows were read stay cached.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TodoSoftware.DataLayer;
using TodoSoftware.Properties;

namespace TodoSoftware.Settings
{
    public class DatabaseSettings : Dictionary<string, SettingValue>
    {
        #region Private
        #region Data declarations
        /// <summary>
        /// Set once by Instance and never replaced, so the table is bulk-loaded only once.
        /// </summary>
        private static DatabaseSettings instance;
        private Database database = Database.Instance;
        #endregion

        #region Constructors
        private DatabaseSettings()
        {
            // Fetch database settings on initialization
            InitializeFromDatabase();
        }
        #endregion
        #endregion

        #region Public
        public static DatabaseSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DatabaseSettings();
                }
                return instance;
            }
        }

        #region Setting Methods
        /// <summary>
        /// This indexer hides the Dictionary one, so only access through a DatabaseSettings
        /// reference reaches the database; a Dictionary reference sees only the cache.
        /// </summary>
        public SettingValue this[string name]					// Indexer
        {
            get
            {
                if (ContainsKey(name))							// If setting is in our setting dictionary
                {
                    return base[name];							// then return the Dictionary-based setting               
                }
                else											// Otherwise retrieve setting from database
                {
                    string sql = "SELECT settingname, typecode, settingvalue " +
                                    "FROM tblSetting " +
                                    "WHERE settingname = " + Database.Quote(name);
                    System.Data.SQLite.SQLiteDataReader dataReader;
                    if (database.Reader(sql, out dataReader) && dataReader.Read())
                    {
                        SettingValue value;
                        try
                        {
                            // If parsing fails, the reader is closed, the exception is rethrown as
                            // it is and nothing is cached.
                            value = SettingValue.Parse(dataReader.GetString(1), dataReader.GetString(2));
                        }
                        catch
                        {
                            dataReader.Close();
                            throw;
                        }
                        // Cached under the name as stored in the row, so a later read of that name
                        // is served from the dictionary.
                        Add(dataReader.GetString(0), value);
                        dataReader.Close();
                        return value;
                    }
                    else
                    {
                        // A failed query and a name with no row both end here; the reader is
                        // closed only if one was returned.
                        if (dataReader != null) dataReader.Close();
                        throw new ApplicationException("SQL Error getting setting: \"" + name + "\"\n" + database.SqlException);
                    }
                }
            }
            set																										// Adds/Updates Setting in database
            {
                // Both branches only store the value in the cache; the database write below runs
                // either way.
                if (ContainsKey(name))
                {
                    base[name] = value;
                }
                else
                {
                    this.Add(name, value);
                }
                string sql = "SELECT settingname FROM tblSetting WHERE settingname = " + Database.Quote(name);
                // A null scalar means no row has this name, so one is inserted; otherwise the type
                // code and text are updated together.
                if (database.Scalar(sql) == null)
                {
                    sql = "INSERT INTO tblSetting (settingname, typecode, settingvalue, created) VALUES (" +
                                Database.Quote(name) + ", " + Database.Quote(value.TypeCode) + ", " + Database.Quote(value.ToString()) + ", NOW())";
                    if (!database.Execute(sql))
                    {
                        throw new ApplicationException(database.SqlException.Message);
                    }
                }
                else
                {
                    sql = "UPDATE tblSetting SET typecode = " + Database.Quote(value.TypeCode) +
                            ", settingvalue = " + Database.Quote(value.ToString()) +
                            " WHERE settingname = " + Database.Quote(name);
                    if (!database.Execute(sql))
                    {
                        throw new ApplicationException(database.SqlException.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Assigns through the base indexer, so a name already present is replaced instead of
        /// throwing; nothing is written to the database.
        /// </summary>
        public void Add(String name, SettingValue value)
        {
            // Adds/updates value in our dictionary
            base[name] = value;
        }
        #endregion

        #region Initialization

        private void InitializeFromDatabase()
        {
            // Empties the cache before reading, so only rows from this read remain.
            Clear();   // Clear the old values

            // Fetch all the database settings
            string sql = "SELECT settingname, typecode, settingvalue FROM tblSetting";
            System.Data.SQLite.SQLiteDataReader dataReader = null;

            try
            {
                if (database.Reader(sql, out dataReader))
                {
                    while (dataReader.Read())
                    {
                        // Column order follows the SELECT: 0 is the name, 1 the type code and 2
                        // the stored text.
                        SettingValue value = SettingValue.Parse(dataReader.GetString(1), dataReader.GetString(2));
                        Add(dataReader.GetString(0), value);
                    }
                    dataReader.Close();
                }
                else
                {
                    // Reader returned false, so the cache stays empty and the error is only shown.
                    MessageBox.Show(database.SqlException.Message, Resources.SqlErrorTitleText);
                }
            }
            catch (Exception ex)
            {
                // A failure partway through the rows closes the reader; settings already added
                // stay in the cache.
                if (dataReader != null) dataReader.Close();
                MessageBox.Show(ex.Message, Resources.SqlErrorTitleText);
            }
        }

        #endregion
        #endregion
    }
}
