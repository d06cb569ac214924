/*
 * Keeps a SQLite table of clients, each keyed by an integer hash with its last ping time, plus a
 * log table that is trimmed to one day. A single static connection to a file found through a
 * registry value is opened lazily and shared by all instances. Every use of it in this class
 * happens under one static lock. An instance is bound to one client hash, which it can add,
 * refresh or remove. The static GetClientsOverdue lists hashes whose last ping is older than the
 * shared timeout.
 */
using System;
using System.Collections.Generic;
using System.Web;

using System.Data.SQLite;

using Microsoft.Win32;

using System.IO;
using System.Data;


public class k_Database
{
    /// <summary>
    /// The client key this instance reads and writes in the Clients table.
    /// </summary>
    private int mi_IPHash;
    /// <summary>
    /// Serializes all commands on the shared connection. Monitor locks are reentrant, so the nested
    /// locks taken by ExecuteSQLNonQuery and Log on the same thread do not block.
    /// </summary>
    private static object mk_Locker = new object();

    #region Copied Variables

    /// <summary>
    /// Static, so it starts at 15 minutes and is overwritten for every caller each time an instance
    /// is constructed.
    /// </summary>
    private static TimeSpan mk_ClientTimeout = new TimeSpan(0, 15, 0);

    private static SQLiteConnection mk_Connection = null;

    public static SQLiteConnection Connection
    {
        get
        {
            if (mk_Connection == null)
            {
                // If the key or the install directory value is missing or empty, nothing is opened
                // and null is returned; the lookup is tried again on the next access.
                var ClientKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DRALEVIO\ElriNia");
                string LorsatroPath = ClientKey != null ? ClientKey.GetValue("LorsaTroInstallDir") as string : null;
                if (ClientKey != null) ClientKey.Close();

                if (!string.IsNullOrEmpty(LorsatroPath))
                {
                    string DatabaseFile =
                        string.Format(@"{0}\Config\Config\CurrentElriNiaUser.db", LorsatroPath);

                    // Checked before Open because opening a SQLite connection creates a missing
                    // file, after which its absence could no longer be seen.
                    bool CreateDB = (!File.Exists(DatabaseFile));

                    mk_Connection =
                        new SQLiteConnection(string.Format("Data Source={0}", DatabaseFile));

                    mk_Connection.Open();

                    // Tables are created only for a new file; an existing file is used as it is.
                    if (CreateDB)
                    {
                        ExecuteSQLNonQuery(

                            @"CREATE TABLE [Clients] (
                                [Idx] [int] IDENTITY(1,1) NOT NULL, 
                                [IPHash] [int] NOT NULL,
                                [LastPing] [datetime] NOT NULL
                                )",
                            mk_Connection);

                        ExecuteSQLNonQuery(

                            @"CREATE TABLE [Log] ([Idx] [int] IDENTITY(1,1) NOT NULL,
                                [LastTime] [datetime] NOT NULL,
                                [Description] [ntext] NULL
                                )",
                            mk_Connection);
                    }
                }
            }

            return mk_Connection;
        }
    }

    #endregion

    public k_Database(int ai_IPHash)
    {
        // The configured value is read as seconds: 900 gives 15 minutes.
        mk_ClientTimeout = new TimeSpan(0, 0,
            k_Config.Instance.ClientTimeout);

        mi_IPHash = ai_IPHash;
    }

    public static void Log(string as_Description)
    {
        lock (mk_Locker)
        {
            using (SQLiteCommand Insert = Connection.CreateCommand())
            {
                Insert.CommandText = "INSERT INTO [Log] VALUES('', @DescTime, @Description)";
                // The timeout is prefixed to every description; the row time is the server's local
                // clock.
                Insert.Parameters.AddWithValue("@Description", string.Format("Client (timeout:{1}): {0}", as_Description, mk_ClientTimeout));
                Insert.Parameters.AddWithValue("@DescTime", DateTime.Now);
                Insert.ExecuteNonQuery();
            }

            // Afterwards, remove log entries older than one day
            using (SQLiteCommand Delete = Connection.CreateCommand())
            {
                Delete.CommandText = "DELETE FROM [Log] WHERE LastTime < @LastTime";
                // The cutoff is now minus 24 hours, so the table holds about the last day of
                // entries.
                Delete.Parameters.AddWithValue("@LastTime", DateTime.Now.Subtract(new TimeSpan(1, 0, 0, 0)));
                Delete.ExecuteNonQuery();
            }
        }
    }

    private void LogIntern(string as_Description)
    {
        // Log adds its own prefix, so with a 15-minute timeout and hash 12345 the stored text
        // reads "Client (timeout:00:15:00): Client (timeout:00:15:00): 12345, Log:
        // DeleteClient()".
        Log(string.Format("Client (timeout:{2}): {0}, Log: {1}", mi_IPHash, as_Description, mk_ClientTimeout));
    }

    public static void ExecuteSQLNonQuery(string as_SQLCommand)
    {
        lock (mk_Locker)
        {
            // Passing the lazily opened Connection here means the first call can also create the
            // tables.
            ExecuteSQLNonQuery(as_SQLCommand, Connection);
        }
    }

    public static void ExecuteSQLNonQuery(string as_SQLCommand, SQLiteConnection ak_Connection)
    {
        lock (mk_Locker)
        {
            using (SQLiteCommand Insert = new SQLiteCommand(ak_Connection))
            {
                Insert.CommandText = as_SQLCommand;
                Insert.ExecuteNonQuery();
            }
        }
    }

    public void CheckOrUpdateClient()
    {
        LogIntern("CheckOrUpdateClient()");

        // Logging happens before the lock because Log takes the lock itself.
        lock (mk_Locker)
        {
            using (SQLiteCommand Select = Connection.CreateCommand())
            {
                Select.CommandText = "SELECT * FROM [Clients] WHERE IPHash = @Ip";
                Select.Parameters.AddWithValue("@Ip", mi_IPHash);

                using (SQLiteDataReader Reader = Select.ExecuteReader())
                {
                    using (SQLiteCommand Addorupdate = Connection.CreateCommand())
                    {
                        // Inserts a row for an unknown hash; otherwise refreshes LastPing on every
                        // row with that hash.
                        if (!Reader.HasRows)
                        {
                            Addorupdate.CommandText = "INSERT INTO [Clients] VALUES('', @Ip, @Date)";
                            Addorupdate.Parameters.AddWithValue("@Ip", mi_IPHash);
                            Addorupdate.Parameters.AddWithValue("@Date", DateTime.Now);
                        }
                        else
                        {
                            Addorupdate.CommandText = "UPDATE [Clients] SET LastPing = @Date WHERE IPHash = @Ip";
                            Addorupdate.Parameters.AddWithValue("@Date", DateTime.Now);
                            Addorupdate.Parameters.AddWithValue("@Ip", mi_IPHash);
                        }

                        Addorupdate.ExecuteNonQuery();
                    }
                }
            }
        }
    }

    public void DeleteClient()
    {
        LogIntern("DeleteClient()");

        lock (mk_Locker)
        {
            using (SQLiteCommand Delete = Connection.CreateCommand())
            {
                // Removes every row for this hash; nothing happens if there are none.
                Delete.CommandText = "DELETE FROM [Clients] WHERE IPHash = @Ip";
                Delete.Parameters.AddWithValue("@Ip", mi_IPHash);
                Delete.ExecuteNonQuery();
            }
        }
    }

    public static List<int> GetClientsOverdue()
    {
        DateTime Now = DateTime.Now;

        List<int> OverdueClients = new List<int>();

        lock (mk_Locker)
        {
            using (SQLiteCommand Select = Connection.CreateCommand())
            {
                Select.CommandText = "SELECT IPHash FROM [Clients] WHERE LastPing < @LastPing";
                // With a 15-minute timeout at 10:30, clients whose last ping is before 10:15 are
                // returned. The rows are not deleted here.
                Select.Parameters.AddWithValue("@LastPing", Now.Subtract(mk_ClientTimeout));

                using (SQLiteDataReader Reader = Select.ExecuteReader())
                {
                    if (Reader.HasRows)
                    {
                        while (Reader.Read())
                        {
                            OverdueClients.Add(Reader.GetInt32(0));
                        }
                    }
                }
            }
        }

        // Logged after the reader is closed and the lock released, since Log acquires the lock on
        // its own.
        foreach (int CurOverdueClient in OverdueClients)
        {
            Log(string.Format("Clients overdue: {0}", CurOverdueClient));
        }

        return OverdueClients;
    }
}
