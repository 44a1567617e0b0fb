using System;
using System.Data.OleDb;

namespace tellaRel
{
	/// <summary>
	/// The rules MDB that belongs to an SDF: made from a template beside it, and opened as the
	/// drawing's MDB is.
	/// </summary>
	public class CMGERegeln
	{
		private OleDbConnection m_Mdb;

		public string AusStatus { get; set; } = "ok";

		public bool MdbAnlegen(string Vorlage, string Pfad)
		{
			try
			{
				System.IO.File.Copy(Vorlage, Pfad, true);
			}
			catch (Exception ex)
			{
				AusStatus = $"kann Regeln-Mdb: {Pfad} nicht aus {Vorlage} anlegen\n{ex.Message}";
				return false;
			}
			return true;
		}

		public bool MdbOeffnen(string Pfad)
		{
			try
			{
				m_Mdb = new OleDbConnection($"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={Pfad};Persist Security Info=False");
				m_Mdb.Open();
			}
			catch (Exception ex)
			{
				AusStatus = $"kann Regeln-Mdb: {Pfad} nicht öffnen\n{ex.Message}";
				return false;
			}
			return true;
		}

		public void MdbSchliessen()
		{
			if (m_Mdb != null)
				m_Mdb.Close();
		}
	}
}
