using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using tellaRel;

/// <summary>
/// Converts an MDB drawing into an SDF: Example [MDB SDF]. With no arguments it first builds a
/// small sample MDB in the temp folder and converts that.
/// </summary>
public static class Programm
{
	public static int Main(string[] args)
	{
		string mdbPfad, sdfPfad;
		if (args.Length == 2)
		{
			mdbPfad = args[0];
			sdfPfad = args[1];
		}
		else
		{
			string ordner = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SdfAusMdb")).FullName;
			mdbPfad = Path.Combine(ordner, "Beispiel.mdb");
			// The rules MDB goes beside the SDF under its name, so the SDF gets another name.
			sdfPfad = Path.Combine(ordner, "Beispiel_Karte.sdf");
			BeispielMdbAnlegen(mdbPfad);
			Console.WriteLine($"Beispiel-MDB: {mdbPfad}");
		}

		using SdfAusMdb sdfAusMdb = new SdfAusMdb(CFdoDienste.eFdoProvider.SDF);
		sdfAusMdb.EinMdbPfad = mdbPfad;
		sdfAusMdb.EinSdfPfad = sdfPfad;
		sdfAusMdb.EinMGERegelnVorlage = Path.Combine(AppContext.BaseDirectory, "tellaRel", "MGERegelnVorlage.mdb");
		sdfAusMdb.SdfSchreiben();

		COS.PunktMinMax karte = sdfAusMdb.AusFensterKarte;
		Console.WriteLine($"SDF: {sdfPfad}");
		Console.WriteLine($"AusStatus: {sdfAusMdb.AusStatus}");
		Console.WriteLine($"Kartenfenster: x {karte.XMin} .. {karte.XMax}, y {karte.YMin} .. {karte.YMax}");
		return sdfAusMdb.AusStatus == "ok" ? 0 : 1;
	}

	/// <summary>A sheet frame as covering, a polygon, a polyline, a symbol and a text.</summary>
	public static void BeispielMdbAnlegen(string Pfad)
	{
		MdbAnlegen(Pfad,
			Element(1, "Blatt", "T_Abdeckung", new object[0], 0, 0, 100, 0, 100, 100, 0, 100, 0, 0),
			Element(2, "Flächen", "T_Polygon", new object[] { 600.0 }, 10, 10, 40, 10, 40, 30, 10, 30, 10, 10),
			Element(3, "Leitungen", "T_Polylinie", new object[0], 0, 50, 50, 60, 100, 50),
			Element(4, "Symbole", "T_Symbol", new object[] { 45.0, 5.0 }, 50, 80),
			Element(5, "Texte", "T_Text", new object[] { "Beispiel", "Arial", 0.0, 3.5 }, 20, 90));
	}

	/// <summary>
	/// The rows of one element: its T_Elemente row, its kind's row and its points, given as x, y
	/// pairs; a polygon's points are also its outer ring.
	/// </summary>
	public static IEnumerable<object[]> Element(int ENum, string Thema, string Art, object[] ArtWerte, params double[] xy)
	{
		yield return new object[] { "T_Elemente", ENum, Thema, $"{Thema} {ENum}" };
		yield return new object[] { Art, ENum }.Concat(ArtWerte).ToArray();
		for (int i = 0; i < xy.Length / 2; i++)
		{
			yield return new object[] { "T_Punkte", ENum, i + 1, xy[2 * i], xy[2 * i + 1] };
			if (Art == "T_Polygon")
				yield return new object[] { "T_Punkte_Innenliegende_Flaechen", ENum, 1, i + 1, xy[2 * i], xy[2 * i + 1] };
		}
	}

	/// <summary>Makes an MDB at Pfad from the schema that ships with the library, with the given rows.</summary>
	public static void MdbAnlegen(string Pfad, params IEnumerable<object[]>[] Elemente)
	{
		File.Delete(Pfad);
		using SqliteConnection mdb = new SqliteConnection($"Data Source={Pfad};Pooling=False");
		mdb.Open();
		SqliteCommand befehl = mdb.CreateCommand();
		befehl.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "tellaRel", "Mdb.sql"));
		befehl.ExecuteNonQuery();
		foreach (object[] zeile in Elemente.SelectMany(e => e))
		{
			befehl = mdb.CreateCommand();
			befehl.CommandText = $"INSERT INTO {zeile[0]} VALUES ({string.Join(", ", zeile.Skip(1).Select((w, i) => $"$p{i}"))})";
			for (int i = 1; i < zeile.Length; i++)
				befehl.Parameters.AddWithValue($"$p{i - 1}", zeile[i]);
			befehl.ExecuteNonQuery();
		}
	}
}
