/*
 * Runs the library's jobs in turn from the command line. It points the database at a file, prints
 * every stored setting and stores one parsed setting, then lists the tables, drops one and lists
 * them again. Last it sends GET, POST and HEAD to a URL, through a proxy when a seventh argument
 * is given. Exit code 2 means too few arguments, 1 an exception from any step, 0 success.
 */
using System;
using System.Collections.Generic;
using System.Net;
using TodoSoftware.Common;
using TodoSoftware.DataLayer;
using TodoSoftware.Settings;

namespace TodoSoftware.Example
{
    /// <summary>
    /// Starts each job of the library on its arguments: DATABASE NAME TYPECODE VALUE TABLE URL [PROXY].
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 6)
            {
                Console.WriteLine("usage: mono TodoSoftware.Example.exe DATABASE NAME TYPECODE VALUE TABLE URL [PROXY]");
                return 2;
            }
            try
            {
                // This must come first, because Database reads FileName only when Instance is
                // first built, so a later assignment would not move the connection.
                Database.FileName = args[0];
                foreach (KeyValuePair<string, SettingValue> setting in DatabaseSettings.Instance)
                {
                    Console.WriteLine("setting: " + setting.Key + " " + setting.Value.TypeCode + " " + setting.Value);
                }
                // Parse throws on an unknown type code or on a value that doesn't fit it, for
                // example Int32 with abc, which ends the run with exit code 1.
                DatabaseSettings.Instance[args[1]] = SettingValue.Parse(args[2], args[3]);
                Console.WriteLine("stored: " + args[1] + " = " + DatabaseSettings.Instance[args[1]]);
                PrintTables("tables");
                Console.WriteLine("dropped " + args[4] + ": " + DatabaseSchema.TableDrop(args[4]));
                PrintTables("tables after");
                if (args.Length > 6)
                {
                    HttpClient.Proxy = new WebProxy(args[6]);
                }
                Console.WriteLine("GET: " + HttpClient.Get(args[5]));
                Console.WriteLine("POST: " + HttpClient.Post(args[5]));
                Console.WriteLine("HEAD: " + HttpClient.Head(args[5]));
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.GetType().Name + ": " + ex.Message);
                return 1;
            }
        }

        private static void PrintTables(string label)
        {
            // On failure this prints the schema's error message in place of the list.
            if (DatabaseSchema.ReadSchemaTables())
            {
                Console.WriteLine(label + ": " + string.Join(", ", DatabaseSchema.Tables));
            }
            else
            {
                Console.WriteLine(label + ": " + DatabaseSchema.SqlException.Message);
            }
        }
    }
}
