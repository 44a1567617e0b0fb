// Stand-in for System.Data.OleDb with Access's Jet engine, which exists only on Windows.
// The SQL goes unchanged to SQLite: "Data Source=" names an SQLite file that plays the MDB.
// A missing file fails to open, and column names are found without regard to case, as with Jet.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		private readonly SqliteConnection m_Sqlite;

		public OleDbConnection(string connectionString)
		{
			DbConnectionStringBuilder angaben = new DbConnectionStringBuilder { ConnectionString = connectionString };
			m_Sqlite = new SqliteConnection(new SqliteConnectionStringBuilder
			{
				DataSource = (string)angaben["Data Source"],
				Mode = SqliteOpenMode.ReadWrite,
				Pooling = false
			}.ToString());
		}

		public ConnectionState State => m_Sqlite.State;

		public void Open() => m_Sqlite.Open();

		public void Close() => m_Sqlite.Close();

		public OleDbCommand CreateCommand() => new OleDbCommand(m_Sqlite.CreateCommand());
	}

	public class OleDbCommand
	{
		private readonly SqliteCommand m_Befehl;

		internal OleDbCommand(SqliteCommand befehl)
		{
			m_Befehl = befehl;
		}

		public string CommandText
		{
			get { return m_Befehl.CommandText; }
			set { m_Befehl.CommandText = value; }
		}

		public OleDbDataReader ExecuteReader() => new OleDbDataReader(m_Befehl.ExecuteReader());
	}

	public class OleDbDataReader
	{
		private readonly SqliteDataReader m_Leser;

		internal OleDbDataReader(SqliteDataReader leser)
		{
			m_Leser = leser;
		}

		public bool Read() => m_Leser.Read();

		// SqliteDataReader finds a name that differs only in case, as Jet does.
		public object this[string name] => m_Leser[name];

		public void Close() => m_Leser.Close();
	}
}
