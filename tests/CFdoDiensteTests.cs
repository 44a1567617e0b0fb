/*
 * Tests CFdoDienste against stores created in a fresh temporary folder for each test, since xUnit
 * builds a new instance of the class for every test. NeuerSpeicher creates a store with
 * SDFErzeugen, and each test reads the written rows back through Speicher.Zeilen. Geometries are
 * checked by decoding the first point or by reading single FGF bytes at fixed offsets.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using COS;
using Xunit;
using static CFdoDienste.eFdoProvider;

public class CFdoDiensteTests
{
	private readonly string m_Ordner = Directory.CreateTempSubdirectory().FullName;

	private static ArrayList Punkte(params double[] xy)
	{
		ArrayList punkte = new ArrayList();
		for (int i = 0; i < xy.Length; i += 2)
			punkte.Add(new Punkt(xy[i], xy[i + 1]));
		return punkte;
	}

	private CFdoDienste NeuerSpeicher(string Name, CFdoDienste.eFdoProvider Provider = SDF)
	{
		CFdoDienste fdo = new CFdoDienste(Provider);
		// SDFErzeugen reports success with 1, not true.
		Assert.Equal(1, fdo.SDFErzeugen(Path.Combine(m_Ordner, Name)));
		return fdo;
	}

	[Fact]
	public void SDFErzeugen_ersetztDenAltenSpeicherDurchEinenLeeren()
	{
		using (CFdoDienste fdo = NeuerSpeicher("a.sdf"))
			Assert.True(fdo.SchreibeText("Text", new Punkt(1, 2), new SFdoProp()));
		// A nonempty sqlite_master shows that tables were created. After SDFErzeugen runs again on
		// the same name it is empty, so the old store is replaced and not extended.
		Assert.NotEmpty(Speicher.Zeilen(Path.Combine(m_Ordner, "a.sdf"), "sqlite_master"));

		using (NeuerSpeicher("a.sdf"))
		{
		}
		Assert.Empty(Speicher.Zeilen(Path.Combine(m_Ordner, "a.sdf"), "sqlite_master"));
	}

	[Fact]
	public void VerbindungHerstellen_oeffnetEinenVorhandenenSpeicherZumSchreiben()
	{
		string sdf = Path.Combine(m_Ordner, "a.sdf");
		// The store is closed first, so the second CFdoDienste opens an existing file instead of
		// creating one.
		NeuerSpeicher("a.sdf").VerbindungSchliessen();

		CFdoDienste fdo = new CFdoDienste(SDF);
		Assert.True(fdo.VerbindungHerstellen(sdf, false));
		Assert.True(fdo.SchemaErzeugen());
		Assert.True(fdo.SchreibeText("Text", new Punkt(1, 2), new SFdoProp()));
		fdo.VerbindungSchliessen();

		Assert.Single(Speicher.Zeilen(sdf, "Text"));
	}

	[Fact]
	public void VerbindungHerstellen_scheitertOhneDateiUndSchreibtNichtNurLesend()
	{
		CFdoDienste fdo = new CFdoDienste(SDF);
		Assert.False(fdo.VerbindungHerstellen(Path.Combine(m_Ordner, "fehlt.sdf"), false));
		Assert.Contains("fehlt.sdf", fdo.m_ErrAus);

		string sdf = Path.Combine(m_Ordner, "a.sdf");
		NeuerSpeicher("a.sdf").VerbindungSchliessen();
		fdo = new CFdoDienste(SDF);
		Assert.True(fdo.VerbindungHerstellen(sdf, true));
		Assert.True(fdo.SchemaErzeugen());
		// Cleared so the assert below sees only the message of the refused write. The read-only
		// connection makes SQLite refuse the insert.
		fdo.m_ErrAus = null;
		Assert.False(fdo.SchreibeText("Text", new Punkt(1, 2), new SFdoProp()));
		Assert.Contains("readonly", fdo.m_ErrAus);
		fdo.VerbindungSchliessen();
	}

	[Fact]
	public void SchreibePolylinie_schreibtLinieUndAttributeUndNummeriertLeereENum()
	{
		using CFdoDienste fdo = NeuerSpeicher("a.sdf");
		SFdoProp prop = new SFdoProp { Thema = "Leitungen", Tooltip = "Rohr", D1 = 2.5 };
		Assert.True(fdo.SchreibePolylinie("Polylinie", Punkte(1, 2, 3, 4, 5, 6), prop));
		Assert.True(fdo.SchreibePolylinie("Polylinie", Punkte(7, 8, 9, 10), prop));
		// Fewer than two points are no line: nothing is written, and the call still succeeds.
		Assert.True(fdo.SchreibePolylinie("Polylinie", Punkte(7, 8), prop));
		fdo.VerbindungSchliessen();

		List<Dictionary<string, object>> zeilen = Speicher.Zeilen(Path.Combine(m_Ordner, "a.sdf"), "Polylinie");
		// The prop has no ENum, so the two written lines are numbered 1 and 2. The one-point call
		// adds no row.
		Assert.Equal(new[] { "1", "2" }, zeilen.Select(z => z["ENum"]));
		Assert.Equal(("Leitungen", "Rohr", 2.5), (zeilen[0]["Thema"], zeilen[0]["Tooltip"], zeilen[0]["D1"]));
		Assert.Equal((1.0, 2.0), Speicher.FgfPunkt(zeilen[0]["Geometrie"]));
		// FGF puts the type at offset 0 and the dimensionality at 4, so offset 8 holds the line
		// string's point count: 3.
		Assert.Equal(3, ((byte[])zeilen[0]["Geometrie"])[8]);
	}

	[Fact]
	public void SchreibeText_schreibtEinenPunktUndWeistDieselbeENumAb()
	{
		using CFdoDienste fdo = NeuerSpeicher("a.sdf");
		SFdoProp prop = new SFdoProp { ENum = "7", Thema = "Texte", T1 = "Hallo", D1 = 90 };
		Assert.True(fdo.SchreibeText("Text", new Punkt(3, 4), prop));
		// ENum is the identity property: a second feature with the same number is refused.
		Assert.False(fdo.SchreibeText("Text", new Punkt(5, 6), prop));
		Assert.Contains("UNIQUE", fdo.m_ErrAus);
		fdo.VerbindungSchliessen();

		Dictionary<string, object> zeile = Assert.Single(Speicher.Zeilen(Path.Combine(m_Ordner, "a.sdf"), "Text"));
		Assert.Equal(("7", "Texte", "Hallo", 90.0), (zeile["ENum"], zeile["Thema"], zeile["T1"], zeile["D1"]));
		Assert.Equal((3.0, 4.0), Speicher.FgfPunkt(zeile["Geometrie"]));
	}

	[Fact]
	public void SchreibePolygon_schreibtEinePolygonFlaeche()
	{
		using CFdoDienste fdo = NeuerSpeicher("a.sdf");
		Assert.True(fdo.SchreibePolygon("Polygon", Punkte(0, 0, 4, 0, 4, 3, 0, 0), new SFdoProp { ENum = "1", Thema = "Flächen" }));
		fdo.VerbindungSchliessen();

		Dictionary<string, object> zeile = Assert.Single(Speicher.Zeilen(Path.Combine(m_Ordner, "a.sdf"), "Polygon"));
		byte[] fgf = (byte[])zeile["Geometrie"];
		// Offset 0 holds type 3 (polygon), offset 8 the ring count 1, and offset 12 the point
		// count 4 of the outer ring.
		Assert.Equal((3, 1, 4), (fgf[0], fgf[8], fgf[12]));
		Assert.Equal("Flächen", zeile["Thema"]);
	}

	[Fact]
	public void SchreibeTexte_schreibtJedenEintragAlsPunkt()
	{
		using CFdoDienste fdo = NeuerSpeicher("a.sdf");
		List<SFdoProp> props = new List<SFdoProp>
		{
			new SFdoProp { ENum = "1", Thema = "Texte", T1 = "eins", D2 = 3.5 },
			new SFdoProp { ENum = "2", Thema = "Texte", T1 = "zwei", D2 = 7 }
		};
		Assert.True(fdo.SchreibeTexte("Text", new List<Punkt> { new Punkt(1, 2), new Punkt(3, 4) }, props));
		// Each entry needs its point.
		Assert.False(fdo.SchreibeTexte("Text", new List<Punkt>(), props));
		fdo.VerbindungSchliessen();

		List<Dictionary<string, object>> zeilen = Speicher.Zeilen(Path.Combine(m_Ordner, "a.sdf"), "Text");
		Assert.Equal(new object[] { "eins", "zwei" }, zeilen.Select(z => z["T1"]));
		Assert.Equal(7.0, zeilen[1]["D2"]);
		Assert.Equal((3.0, 4.0), Speicher.FgfPunkt(zeilen[1]["Geometrie"]));
	}

	[Fact]
	public void SQLiteProvider_legtSpeicherAnUndSchreibt()
	{
		using CFdoDienste fdo = NeuerSpeicher("a.sqlite", SQLite);
		Assert.True(fdo.SchreibePolylinie("Polylinie", Punkte(1, 2, 3, 4), new SFdoProp { Thema = "Leitungen" }));
		fdo.VerbindungSchliessen();

		Assert.Single(Speicher.Zeilen(Path.Combine(m_Ordner, "a.sqlite"), "Polylinie"));
	}

	[Fact]
	public void Shape_legtKlasseMitIhrenPropertiesAnUndBrauchtDenOrdner()
	{
		using CFdoDienste fdo = new CFdoDienste(Shape);
		// The stub does not create a missing folder, so the connection fails and the message names
		// the path.
		Assert.False(fdo.ShpVerbindungHerstellen(Path.Combine(m_Ordner, "fehlt")));
		Assert.Contains("fehlt", fdo.m_ErrAus);

		Assert.True(fdo.ShpVerbindungHerstellen(m_Ordner));
		Assert.True(fdo.ShpSchemaErzeugen());
		Assert.True(fdo.ShpFeatureKlasseErzeugen("Gebiete"));
		fdo.VerbindungSchliessen();

		string speicher = Assert.Single(Directory.GetFiles(m_Ordner));
		Assert.Equal(
			new[] { "Geometry", "ID", "THEMA", "TOOLTIP", "TOOLTIPDYN", "COUNTRY_DE", "COUNTRY_EN", "COORDIN_DE", "COORDIN_EN", "AREA" },
			Speicher.Zeilen(speicher, "pragma_table_info('Gebiete')").Select(z => z["name"]));
	}
}
