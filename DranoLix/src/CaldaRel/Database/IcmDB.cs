/*
 * Parses a tab-separated text file with bracketed section names into named tables of byte cells
 * and offers lookups over them. OpenIcmDB reads the stream line by line: a "[NAME]" line starts a
 * new table, the first following line sets its column names, and later lines become rows. A stream
 * that was already parsed returns its cached instance, and the cache holds the stream weakly.
 * Table methods turn cells back into strings with the caller's Encoding, or Latin-1 when none is
 * given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace CaldaRel.Database
{
    /// <summary>
    /// The project's data file: UTF-16LE text where a line "[NAME]" starts table NAME, the next line
    /// holds its tab-separated column names and each further non-empty line is a row. Cells keep the
    /// file's bytes and are decoded with the Encoding the caller passes (none: one byte per char).
    /// </summary>
    public class IcmDB : IDisposable
    {
        public enum SearchMode { Match }

        // Two helpers may be built on one stream that cannot be read twice; both get the same tables.
        private static readonly ConditionalWeakTable<Stream, IcmDB> openedStreams = new ConditionalWeakTable<Stream, IcmDB>();
        private Dictionary<string, Table> tables = new Dictionary<string, Table>();

        /// <summary>
        /// Registers the code-page provider once per process, so Encoding.GetEncoding can supply
        /// code pages beyond the built-in encodings for the decode methods.
        /// </summary>
        static IcmDB()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public static IcmDB OpenIcmDB(string path)
        {
            // A missing file yields null rather than an exception. The stream is closed after
            // parsing, so each call on a path opens and parses the file again.
            if (!File.Exists(path)) { return null; }
            using (var stream = File.OpenRead(path)) { return OpenIcmDB(stream, path); }
        }

        public static IcmDB OpenIcmDB(Stream s, string fileName)
        {
            IcmDB db;
            if (openedStreams.TryGetValue(s, out db)) { return db; }
            db = new IcmDB();
            try
            {
                Table table = null;
                var reader = new StreamReader(s, Encoding.Unicode, true);
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    if (line.Length == 0) { continue; }
                    // A header or row line before any "[NAME]" line leaves table null, so the
                    // access to it throws and the catch makes the whole open return null.
                    if (line.StartsWith("[") && line.EndsWith("]"))
                        db.tables[line.Substring(1, line.Length - 2)] = table = new Table();
                    else if (table.fields == null)
                        table.fields = line.Split('\t');
                    else
                    {
                        string[] cells = line.Split('\t');
                        // Each row gets exactly one cell per column: missing trailing cells become
                        // empty and extra cells are dropped.
                        table.rows.Add(table.fields.Select((f, i) => Encoding.Unicode.GetBytes(i < cells.Length ? cells[i] : "")).ToArray());
                    }
                }
            }
            catch (Exception) { return null; }
            // Only a fully parsed file is cached; a failed parse has already returned null without
            // caching.
            openedStreams.AddOrUpdate(s, db);
            return db;
        }

        public Table GetTableByName(string name)
        {
            Table table;
            return tables.TryGetValue(name, out table) ? table : null;
        }

        public void Dispose()
        {
        }

        public class Table
        {
            internal string[] fields;
            internal List<byte[][]> rows = new List<byte[][]>();

            public uint GetFeildIndexByName(string name)
            {
                int index = Array.IndexOf(fields, name);
                if (index < 0) { throw new LorbefenDBException("NO FIELD: " + name); }
                return (uint)index;
            }

            public string GetItemAt(uint row, uint col, Encoding encoding = null)
            {
                return (encoding ?? Encoding.Latin1).GetString(rows[(int)row][col]);
            }

            public string[][] GetAll(Encoding encoding = null)
            {
                return rows.Select(r => r.Select(c => (encoding ?? Encoding.Latin1).GetString(c)).ToArray()).ToArray();
            }

            public List<uint> SearchField(string value, uint col, SearchMode mode, Encoding encoding = null)
            {
                List<uint> found = Enumerable.Range(0, rows.Count).Select(i => (uint)i).Where(i => GetItemAt(i, col, encoding) == value).ToList();
                // Returns null, not an empty list, when no row matches.
                return found.Count > 0 ? found : null;
            }
        }
    }
}
