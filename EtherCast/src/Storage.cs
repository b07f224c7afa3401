/*
 * Keeps values for modules as binary-serialized blobs in one shared SQLite table, with one row per
 * pair of hashed key and module TypeId. StoreValue and LoadValue build a parameterized command and
 * run it while holding the shared database mutex. The table is not created at startup: when a
 * command throws SqliteException, InitDb creates it and the command is retried once. LoadValue and
 * StoreValue hash the key the same way, so a key stored by one is found by the other.
 */
using System;
using System.Linq;
using System.Text;
using EtherCastLib;
using EtherCast.Core;
using System.Diagnostics;

using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Community.CsharpSqlite.SQLiteClient;
using System.Security.Cryptography;

namespace EtherCast
{
    public class Storage : EtherCastModule
    {
        protected override string getName()
        {
            return "storage";
        }

        public override string TypeId
        {
            get { return "2F1B38BEE82549ECA17991CAC374C0C0"; }
        }

        public override void Resume()
        {
            Debug.WriteLine("Storage started");
            // No setup is needed before Ready, because the table is created only when a command
            // first fails.
            Ready();
        }

        public override void Pause()
        {
        }

        public override void OnUpdateReady(IEtherCastModule newModuleInst)
        {
            Shutdown();
        }

        void InitDb()
        {
            SqliteCommand cmd = new SqliteCommand("", Core.FileDbStorage.connection);
            // UNIQUE with ON CONFLICT REPLACE keeps at most one row per key and module, so storing
            // the same pair again overwrites the earlier value.
            cmd.CommandText = @"CREATE TABLE IF NOT EXISTS [values] (
                        [key] text NOT NULL,
                        [moduleId] text NOT NULL,
                        [bytes] blob NOT NULL,
                        UNIQUE ([key], [moduleId]) ON CONFLICT REPLACE
                        );";
            // Only running the command is locked, because the connection and mutex are shared
            // through FileDbStorage.
            lock (Core.FileDbStorage.mutex)
            {
                cmd.ExecuteNonQuery();
            }
        }

        public Boolean StoreValue(IEtherCastModule module, string key, Object value)
        {
            MemoryStream mstream = new MemoryStream();
            new BinaryFormatter().Serialize(mstream, value);
            // Length is a long, and this check keeps ToArray within array size.
            if (mstream.Length > int.MaxValue)
                return false;

            SqliteCommand cmd = new SqliteCommand(@"INSERT OR REPLACE
                INTO [values] (key, moduleId, bytes) 
                VALUES (:key, :moduleId, :bytes)", Core.FileDbStorage.connection);
            cmd.Parameters.Add("key", GetHash(key));
            // Scoping by TypeId keeps the same key apart for modules whose TypeIds differ.
            cmd.Parameters.Add("moduleId", module.TypeId);
            cmd.Parameters.Add("bytes", mstream.ToArray());
            try
            {
                lock (Core.FileDbStorage.mutex)
                {
                    // True when the insert or replacement touched at least one row.
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (SqliteException) {
                // Any SqliteException is treated as a missing table. If the retry also throws, the
                // exception propagates.
                InitDb();
                lock (Core.FileDbStorage.mutex)
                {
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
        }

        /// <summary>
        /// Gives default(T) when no row matches. If the stored object is not a T, the cast throws.
        /// </summary>
        public T LoadValue<T>(IEtherCastModule module, string key)
        {
            SqliteCommand cmd = new SqliteCommand(@"SELECT bytes 
                FROM [values]
                WHERE moduleId=:moduleId AND key=:key", Core.FileDbStorage.connection);
            cmd.Parameters.Add("key", GetHash(key));
            cmd.Parameters.Add("moduleId", module.TypeId);
            try
            {
                // The lock is held for the whole life of the reader, not just while the query
                // starts.
                lock (Core.FileDbStorage.mutex)
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    if (!reader.HasRows)
                        return default(T);
                    if (!reader.Read())
                        return default(T);
                    // Column 0 is the bytes blob, read back as a byte array.
                    return (T)new BinaryFormatter().Deserialize(new MemoryStream((byte[])reader.GetValue(0)));
                }
            }
            catch (SqliteException) {
                InitDb();
                lock (Core.FileDbStorage.mutex)
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    if (!reader.HasRows)
                        return default(T);
                    if (!reader.Read())
                        return default(T);
                    return (T)new BinaryFormatter().Deserialize(new MemoryStream((byte[])reader.GetValue(0)));            
                }
            }
            finally
            {
                cmd.Dispose();
            }
        }

        public static String GetHash(String data)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // Keys are stored only as the Base64 of their MD5 digest, so the original key cannot
            // be listed back. UTF-8 keeps keys that differ only in non-ASCII characters apart.
            Byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(data));
            // A 16-byte MD5 digest always encodes to a 24-character Base64 string.
            return Convert.ToBase64String(hash);
        }

        public override void OnInit()
        {
        }
    }
}
