// Stand-in for the Jet/ACE OLE DB provider's Excel access (Windows-only; Mono's System.Data.OleDb throws
// NotImplementedException): the members imports.aspx.cs calls, compiled into the site's assembly, reading the
// workbook named by the connection string's Data Source with ExcelDataReader. Sheets are named as the provider
// names them (sheet name + "$"); HDR=YES takes the first row as the column names.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    public class OleDbConnection : IDisposable
    {
        readonly string file;
        readonly bool header;

        public OleDbConnection(string connectionString)
        {
            file = Regex.Match(connectionString, "Data Source='([^']*)'").Groups[1].Value;
            header = connectionString.IndexOf("HDR=YES", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Open does nothing in this stub, while the provider connects to the workbook at this
        /// point and fails here if the file is missing; in this stub the file is read on every
        /// ReadSheets call, so a missing file only fails later, in GetOleDbSchemaTable or Fill.
        /// </summary>
        public void Open()
        {
        }

        public void Close()
        {
        }

        public void Dispose()
        {
            Close();
        }

        // Each sheet as a list of rows, by the provider's sheet name.
        internal Dictionary<string, List<object[]>> ReadSheets()
        {
            Dictionary<string, List<object[]>> sheets = new Dictionary<string, List<object[]>>();
            using (FileStream stream = File.OpenRead(file))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    List<object[]> rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                        {
                            row[i] = reader.GetValue(i);
                        }
                        rows.Add(row);
                    }
                    sheets[reader.Name + "$"] = rows;
                } while (reader.NextResult());
            }
            return sheets;
        }

        internal bool Header
        {
            get { return header; }
        }

        /// <summary>
        /// Both arguments are ignored here and every sheet is listed, whereas the provider returns
        /// only the schema asked for, filtered by the restrictions.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" })
            {
                table.Columns.Add(column);
            }
            foreach (string sheet in ReadSheets().Keys)
            {
                table.Rows.Add(null, null, sheet, "TABLE");
            }
            return table;
        }
    }

    public class OleDbDataAdapter
    {
        readonly string sheet;
        readonly OleDbConnection connection;

        public OleDbDataAdapter(string selectCommand, string connectionString)
        {
            sheet = Regex.Match(selectCommand, @"\[([^\]]+)\]").Groups[1].Value;
            connection = new OleDbConnection(connectionString);
        }

        public int Fill(DataTable table)
        {
            List<object[]> rows = connection.ReadSheets()[sheet];
            int width = rows.Count > 0 ? rows[0].Length : 0;
            for (int i = 0; i < width; i++)
            {
                string name = connection.Header && rows[0][i] != null ? rows[0][i].ToString() : "F" + (i + 1);
                table.Columns.Add(name, typeof(object));
            }
            for (int r = connection.Header ? 1 : 0; r < rows.Count; r++)
            {
                table.Rows.Add(rows[r]);
            }
            return table.Rows.Count;
        }
    }
}
