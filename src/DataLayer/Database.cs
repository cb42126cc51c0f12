using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace TodoSoftware.DataLayer
{
    /// <summary>
    /// The program's SQLite database, shared by every part of it through Instance.
    /// </summary>
    public class Database
    {
        #region Private
        #region Data declarations
        private static Database instance;
        #endregion

        #region Constructors
        /// <summary>
        /// Registers NOW() and creates tblSetting when the file lacks it.
        /// </summary>
        private Database()
        {
            SQLiteFunction.RegisterFunction(typeof(NowFunction));
            Connection = new SQLiteConnection("Data Source=" + FileName);
            Execute("CREATE TABLE IF NOT EXISTS tblSetting (settingname TEXT PRIMARY KEY, typecode TEXT, settingvalue TEXT, created TEXT)");
        }
        #endregion

        /// <summary>
        /// NOW(): the current local date and time, as the given SQL calls it.
        /// </summary>
        [SQLiteFunction(Name = "NOW", Arguments = 0, FuncType = FunctionType.Scalar)]
        private class NowFunction : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
        #endregion

        #region Public
        /// <summary>
        /// The database file. Point it at a file of your own before the first use of Instance.
        /// </summary>
        public static string FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TodoSoftware.db");

        public static Database Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Database();
                }
                return instance;
            }
        }

        public SQLiteConnection Connection { get; private set; }

        /// <summary>
        /// The error of the last call that failed.
        /// </summary>
        public SQLiteException SqlException { get; private set; }

        public void OpenConnection()
        {
            if (Connection.State == ConnectionState.Closed)
            {
                Connection.Open();
            }
        }

        public bool Execute(string sql)
        {
            try
            {
                OpenConnection();
                using (SQLiteCommand command = new SQLiteCommand(sql, Connection))
                {
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (SQLiteException ex)
            {
                SqlException = ex;
                return false;
            }
        }

        /// <summary>
        /// The reader stands before its first row; the caller closes it.
        /// </summary>
        public bool Reader(string sql, out SQLiteDataReader reader)
        {
            reader = null;
            try
            {
                OpenConnection();
                reader = new SQLiteCommand(sql, Connection).ExecuteReader();
                return true;
            }
            catch (SQLiteException ex)
            {
                SqlException = ex;
                return false;
            }
        }

        /// <summary>
        /// The first column of the first row; null where there is no row or the call fails.
        /// </summary>
        public object Scalar(string sql)
        {
            try
            {
                OpenConnection();
                using (SQLiteCommand command = new SQLiteCommand(sql, Connection))
                {
                    return command.ExecuteScalar();
                }
            }
            catch (SQLiteException ex)
            {
                SqlException = ex;
                return null;
            }
        }

        /// <summary>
        /// An SQL string literal, its quotes doubled.
        /// </summary>
        public static string Quote(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }
        #endregion
    }
}
