/*
 * Tests the conversion of a small MDB into an SDF store from start to finish. Each test builds its
 * input MDB in a temp folder with the Programm helpers and sets up a converter that always writes
 * to the same Karte.sdf there. It then runs either SdfSchreiben in one call or Init, one step and
 * Schliessen by hand. Results are checked through AusStatus, the reported windows and the rows
 * that Speicher reads back from the store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using COS;
using tellaRel;
using Xunit;

public class SdfAusMdbTests
{
	/// <summary>
	/// xUnit creates a new class instance for each test, so each test gets its own empty folder and
	/// no Karte.sdf from another test.
	/// </summary>
	private readonly string m_Ordner = Directory.CreateTempSubdirectory().FullName;

	private string Pfad(string Name) => Path.Combine(m_Ordner, Name);

	/// <summary>
	/// Every converter made in one test points at the same Karte.sdf, which lets a second run add
	/// rows to the file the first run created.
	/// </summary>
	private SdfAusMdb Konverter(string Mdb) => new SdfAusMdb(CFdoDienste.eFdoProvider.SDF)
	{
		EinMdbPfad = Pfad(Mdb),
		EinSdfPfad = Pfad("Karte.sdf"),
		EinMGERegelnVorlage = Path.Combine(AppContext.BaseDirectory, "tellaRel", "MGERegelnVorlage.mdb")
	};

	private List<Dictionary<string, object>> Zeilen(string Klasse) => Speicher.Zeilen(Pfad("Karte.sdf"), Klasse);

	// Polygon 2 is the larger, and holds the leftmost point.
	private void ZweiPolygone()
	{
		// The arguments after the type are the element's attribute values and then x,y pairs that
		// close each ring. Square 1 spans 12..14 and rectangle 2 spans 10..30 by 10..20, and their
		// values 4.0 and 200.0 equal those areas (2×2 and 20×10).
		Programm.MdbAnlegen(Pfad("Polygone.mdb"),
			Programm.Element(1, "Flächen", "T_Polygon", new object[] { 4.0 }, 12, 12, 14, 12, 14, 14, 12, 14, 12, 12),
			Programm.Element(2, "Flächen", "T_Polygon", new object[] { 200.0 }, 10, 10, 30, 10, 30, 20, 10, 20, 10, 10));
	}

	[Fact]
	public void SdfSchreiben_schreibtJedeArtMitMasstabUndUrsprung()
	{
		Programm.BeispielMdbAnlegen(Pfad("Beispiel.mdb"));
		SdfAusMdb sdfAusMdb = Konverter("Beispiel.mdb");
		sdfAusMdb.EinOptMasstab = 2000;
		sdfAusMdb.EinOptKooUrsprung = new Punkt(1000, 2000);
		sdfAusMdb.EinObjektBezeichner = "Plan";
		sdfAusMdb.SdfSchreiben();

		Assert.Equal("ok", sdfAusMdb.AusStatus);
		// Without a legend heading there is one feature each, and no heading or frame.
		foreach (string klasse in new[] { "Abdeckung", "Polygon", "Polylinie", "Symbol", "Text" })
			Assert.Single(Zeilen(klasse));
		Dictionary<string, object> linie = Zeilen("Polylinie")[0];
		Assert.Equal(("3", "Leitungen", "Leitungen 3", "Plan"), (linie["ENum"], linie["Thema"], linie["Tooltip"], linie["ObjektBezeichner"]));
		Assert.Equal((1000.0, 2100.0), Speicher.FgfPunkt(linie["Geometrie"]));
		Dictionary<string, object> symbol = Zeilen("Symbol")[0];
		Assert.Equal((45.0, 10.0, 10.0), (symbol["D1"], symbol["D2"], symbol["D3"]));
		Assert.Equal(("Beispiel", "Arial", 7.0), (Zeilen("Text")[0]["T1"], Zeilen("Text")[0]["T2"], Zeilen("Text")[0]["D3"]));
		// With scale 2000 the factor is 2: sheet x 100 gives 1000 + 100·2 = 1200 on the map, and
		// sheet y 100 gives 2000 + 100·2 = 2200.
		Assert.Equal((0.0, 100.0, 100.0), (sdfAusMdb.AusFensterBlatt.XMin, sdfAusMdb.AusFensterBlatt.XMax, sdfAusMdb.AusFensterBlatt.YMax));
		Assert.Equal((1000.0, 1200.0, 2200.0), (sdfAusMdb.AusFensterKarte.XMin, sdfAusMdb.AusFensterKarte.XMax, sdfAusMdb.AusFensterKarte.YMax));
	}

	[Fact]
	public void SdfSchreiben_haengtEineZweiteMdbAnUndWeistVorhandeneENumAb()
	{
		Programm.BeispielMdbAnlegen(Pfad("Beispiel.mdb"));
		Konverter("Beispiel.mdb").SdfSchreiben();
		Programm.MdbAnlegen(Pfad("Zweite.mdb"), Programm.Element(10, "Leitungen", "T_Polylinie", new object[0], 0, 0, 5, 5));

		SdfAusMdb anhaengen = Konverter("Zweite.mdb");
		// With creation off, the run writes into the existing store instead of making a new one,
		// so element 3 from the first run stays.
		anhaengen.EinOptSDFErzeugen = false;
		anhaengen.SdfSchreiben();

		Assert.Equal("ok", anhaengen.AusStatus);
		Assert.Equal(new[] { "3", "10" }, Zeilen("Polylinie").Select(z => z["ENum"]));
		// The second MDB holds only a polyline, so the polygon table keeps its single row.
		Assert.Single(Zeilen("Polygon"));

		// The first MDB again: its element numbers are taken, and the failed write is reported.
		SdfAusMdb nochmal = Konverter("Beispiel.mdb");
		nochmal.EinOptSDFErzeugen = false;
		nochmal.SdfSchreiben();
		Assert.Contains("UNIQUE", nochmal.AusStatus);
	}

	[Fact]
	public unsafe void GibMinMaxAnsichtsfenster_passtDasGroesstePolygonInDasFenster()
	{
		ZweiPolygone();
		SdfAusMdb sdfAusMdb = Konverter("Polygone.mdb");
		// Only elements 1 and 2 are selected, and scale 0 leaves the converter to work out the
		// scale from the given corners.
		sdfAusMdb.EinSQLENum = "1, 2";
		sdfAusMdb.EinOptMasstab = 0.0;
		sdfAusMdb.EinPunktLinksUnten = new Punkt(0, 0);
		sdfAusMdb.EinPunktRechtsOben = new Punkt(400, 200);
		Assert.True(sdfAusMdb.Init());

		double xMin, xMax, yMin, yMax;
		Assert.True(sdfAusMdb.GibMinMaxAnsichtsfenster(&xMin, &xMax, &yMin, &yMax));
		// The bounds are those of rectangle 2, the larger polygon, not of both together.
		Assert.Equal((10.0, 30.0, 10.0, 20.0), (xMin, xMax, yMin, yMax));
		Assert.Equal(20000.0, sdfAusMdb.AusMasstab);

		Assert.True(sdfAusMdb.MdbLesen());
		sdfAusMdb.Schliessen();
		PunktMinMax karte = sdfAusMdb.AusFensterKarte;
		// After reading, the map window is the two given corners, 0..400 by 0..200.
		Assert.Equal((0.0, 400.0, 0.0, 200.0), (karte.XMin, karte.XMax, karte.YMin, karte.YMax));
	}

	[Fact]
	public void SchattierungsRahmenErmitteln_nimmtDasPolygonMitDemLinkestenPunkt()
	{
		ZweiPolygone();
		SdfAusMdb sdfAusMdb = Konverter("Polygone.mdb");
		sdfAusMdb.EinSQLENum = "1, 2";
		Assert.True(sdfAusMdb.Init());

		Assert.True(sdfAusMdb.SchattierungsRahmenErmitteln());
		sdfAusMdb.Schliessen();
		// Rectangle 2 wins because its leftmost x is 10, while square 1's is 12.
		Assert.Equal(2, sdfAusMdb.ENumSchatten);
	}

	[Fact]
	public void Init_scheitertOhneMdbUndOhneRegelnVorlage()
	{
		SdfAusMdb ohneMdb = Konverter("fehlt.mdb");
		Assert.False(ohneMdb.Init());
		Assert.Contains("unable to open", ohneMdb.AusStatus);

		Programm.BeispielMdbAnlegen(Pfad("Beispiel.mdb"));
		SdfAusMdb ohneVorlage = Konverter("Beispiel.mdb");
		ohneVorlage.EinMGERegelnVorlage = Pfad("fehlt_Vorlage.mdb");
		Assert.False(ohneVorlage.Init());
		// Schliessen is called even after the failed Init, because the MDB itself was opened
		// before the template lookup failed.
		ohneVorlage.Schliessen();
		Assert.Contains("fehlt_Vorlage.mdb", ohneVorlage.AusStatus);
	}

	[Fact]
	public void SdfSchreiben_schreibtDieLegendenUeberschriftMitRahmen()
	{
		Programm.BeispielMdbAnlegen(Pfad("Beispiel.mdb"));
		SdfAusMdb sdfAusMdb = Konverter("Beispiel.mdb");
		sdfAusMdb.m_LegInfo.EinUeberschrift = "Legende";
		sdfAusMdb.m_LegInfo.EinAusrichtung = eAusrichtung.Vertikal;
		sdfAusMdb.m_LegInfo.EinTexthoehe_Ueberschrift = 4;
		sdfAusMdb.m_LegInfo.ThemaTexte = "Legendentexte";
		sdfAusMdb.m_LegInfo.Plu = new Punkt(110, 0);
		sdfAusMdb.m_LegInfo.LB_Breite = 30;
		sdfAusMdb.m_ThemaAnsichtsfenster = "Legendenrahmen";
		sdfAusMdb.SdfSchreiben();

		Assert.Equal("ok", sdfAusMdb.AusStatus);
		Dictionary<string, object> ueberschrift = Zeilen("Text").Single(z => (string)z["ENum"] == "-1");
		Assert.Equal(("Legende", 270.0, "Legendentexte"), (ueberschrift["T1"], ueberschrift["D1"], ueberschrift["Thema"]));
		Dictionary<string, object> rahmen = Zeilen("Polygon").Single(z => (string)z["ENum"] == "-2");
		// Point 2 of the frame works out to x = 110 + 1.5·4 = 116 and y = 0 − 30 = −30.
		Assert.Equal("Legendenrahmen", rahmen["Thema"]);
		// Vertical: the width runs down from Plu, the heading's 1.5 text heights to the right.
		Assert.Equal((116.0, -30.0), Speicher.FgfPunkt(rahmen["Geometrie"], 2));
	}
}
