using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;

/// <summary>Reads back what the library wrote into a store.</summary>
internal static class Speicher
{
	public static List<Dictionary<string, object>> Zeilen(string Pfad, string Tabelle)
	{
		using SqliteConnection speicher = new SqliteConnection($"Data Source={Pfad};Mode=ReadOnly;Pooling=False");
		speicher.Open();
		SqliteCommand befehl = speicher.CreateCommand();
		befehl.CommandText = $"SELECT * FROM {Tabelle}";
		using SqliteDataReader leser = befehl.ExecuteReader();
		List<Dictionary<string, object>> zeilen = new List<Dictionary<string, object>>();
		while (leser.Read())
			zeilen.Add(Enumerable.Range(0, leser.FieldCount).ToDictionary(leser.GetName, leser.GetValue));
		return zeilen;
	}

	/// <summary>
	/// Point Nr of an FGF geometry (of its first ring). Type and dimensionality come first; a line
	/// string (2) then has its point count, a polygon (3) its ring count and the ring's point count.
	/// </summary>
	public static (double, double) FgfPunkt(object Fgf, int Nr = 0)
	{
		byte[] fgf = (byte[])Fgf;
		int start = 4 + 4 * BitConverter.ToInt32(fgf, 0) + 16 * Nr;
		return (BitConverter.ToDouble(fgf, start), BitConverter.ToDouble(fgf, start + 8));
	}
}
