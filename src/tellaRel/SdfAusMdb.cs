/*
 * Builds an SDF (an FDO data store) from the graphics held in an Access MDB, and can add a legend
 * heading with a frame around it. Callers set the paths and the enum list first. Init then opens
 * the source MDB over OleDb, creates or opens a rules MDB next to the SDF, and creates or opens
 * the SDF itself. MdbLesen runs the per-type readers in a fixed order. SdfSchreiben chains Init,
 * MdbLesen and the optional legend heading, then closes everything. Every failure is reported
 * through m_ErrAus instead of an exception, and the sheet centre, origin and scale are shared by
 * all coordinate transforms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OSGeo.FDO.Schema;
using OSGeo.FDO.Geometry;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Commands.Schema;
using OSGeo.FDO.Commands;
using COS;

namespace tellaRel
{
	public partial class SdfAusMdb : IDisposable
	{
	/// <summary>
	///   <para>erzeugt eine SDF und kann dazu auch den Master_MapGuide-Datensatz  verwenden</para>
		///   <para>Eine MDB enthaelt Polygone, Polylinien, Symbole und Texte sowohl als Grafik (Punkte)</para>
		///   <para>als auch ein Abbild in der Basisgeometrie. 
		///   Dieses Modul erzeugt die Basisgeometrie aus der Grafik und kann dabei noch einen MapGuide_Datensatz verwenden,
		///   um Layer, Legende, Masstab usw. vorgeben.</para>
		/// </summary>
		/// <param name="FdoProviderEin"></param>
		public SdfAusMdb(CFdoDienste.eFdoProvider FdoProviderEin)
		{
			// The defaults are: SDF creation on, scale 1000, and -1 for the shadow and sheet-frame
			// enums, meaning none has been found yet.
			m_FdoProvider = FdoProviderEin;
			m_EinSDFErzeugen = true;
			m_MGERegeln = new CMGERegeln();
			m_EinKooUr = new Punkt();
			m_EinMasstab = 1000;
			m_AM_Masstab = 1000;
			m_EinObjektBezeichner = "";
			m_IstInit = false;
			m_IstDruckRahmen = false;
			m_WUr = new Punkt();
			m_MinMaxW = new PunktMinMax();
			m_MinMaxZ = new PunktMinMax();
			m_ENumSchatten = -1;
			m_ENumBlattRahmen = -1;
			m_MinMaxSchatten = new PunktMinMax();
			m_EinLegendeTexte = new List<string>();
			m_EinLegendenEintragListe = new List<LegendenEintrag>();
			m_LegInfo = new LegendenInfo();
			m_EinPunktLinksUnten = new Punkt();
			m_EinPunktRechtsOben = new Punkt();
			// Written legend objects take the text IDs "-1", "-2", and so on from this counter,
			// which is incremented after each use.
			m_ENumNext = 1;
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only an explicit dispose closes the MDB, rules and FDO connections; a finalizer call
			// does nothing.
			if (disposing)
				Schliessen();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public int ENumBlattRahmen
		{
			get { return m_ENumBlattRahmen; }
			set { m_ENumBlattRahmen = value; }
		}

		public int ENumSchatten
		{
			get { return m_ENumSchatten; }
			set { m_ENumSchatten = value; }
		}

		public string WktBlattRahmen
		{
			get { return m_WktBlattRahmen; }
			set { m_WktBlattRahmen = value; }
		}

		public bool EinOptSDFErzeugen
		{
				set { m_EinSDFErzeugen = value; }
		}

		/// <summary>
		/// A second call after success returns at once, because Schliessen is the only place that
		/// clears m_IstInit. The steps run in order: the source MDB, then the rules MDB, then the
		/// SDF. The first step that fails returns false, and any connection already opened stays
		/// open until Schliessen.
		/// </summary>
		public bool Init()
		{
			if (m_IstInit)
				return true;
			m_ErrAus = "ok";

			try
			{
				string verbindungsText = $"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={m_EinMdbPfad};Persist Security Info=False";
				m_MdbLesen = new System.Data.OleDb.OleDbConnection(verbindungsText);
				m_MdbLesen.Open();
			}
			catch (Exception ex)
			{
				m_ErrAus = $"{ex.Message}\n{ex.StackTrace}"; return false;
			}

			// The rules MDB shares the SDF's name with an "mdb" extension, so the SDF path
			// "D:\p\plan.sdf" gives "D:\p\plan.mdb".
			string regelnMdbPfad = System.IO.Path.ChangeExtension(m_EinSdfPfad, "mdb");
			// In create mode, any old rules MDB is deleted and rebuilt from the template;
			// otherwise the existing file is opened as it is.
			if (m_EinSDFErzeugen)
			{
				if (System.IO.File.Exists(regelnMdbPfad))
				{
					try
					{
						System.IO.File.Delete(regelnMdbPfad);
					}
					catch (Exception ex)
					{
						m_ErrAus = $"kann Mdb: {regelnMdbPfad} nicht löschen\n\n{ex.Message}";
						return false;
					}
				}

				if (!m_MGERegeln.MdbAnlegen(m_EinMGERegelnVorlage, regelnMdbPfad))
				{
					m_ErrAus = m_MGERegeln.AusStatus;
					return false;
				}
			}

			if (!m_MGERegeln.MdbOeffnen(regelnMdbPfad))
			{
				m_ErrAus = m_MGERegeln.AusStatus;
				return false;
			}
			if (m_EinSDFErzeugen)
			{
				if (System.IO.File.Exists(m_EinSdfPfad))
				{
					try
					{
						System.IO.File.Delete(m_EinSdfPfad);
					}
					catch (Exception ex)
					{
						m_ErrAus = $"kann SDF: {m_EinSdfPfad} nicht löschen\n\n{ex.Message}";
						return false;
					}
				}

				// Create mode always builds a new FDO service, while open mode reuses an existing
				// one. With ||, SchemaErzeugen runs only after the connection succeeds.
				m_Fdo = new CFdoDienste(m_FdoProvider);
				if (m_Fdo.SDFErzeugen(m_EinSdfPfad) == 0)
				{
					m_ErrAus = $"kann SDF: {m_EinSdfPfad} nicht anlegen"; return false;
				}
			}
			else
			{
				if (m_Fdo == null)
					m_Fdo = new CFdoDienste(m_FdoProvider);
				if (!m_Fdo.VerbindungHerstellen(m_EinSdfPfad, false) || !m_Fdo.SchemaErzeugen())
				{
					m_ErrAus = $"kann SDF: {m_EinSdfPfad} nicht öffnen"; return false;
				}
			}

			m_IstInit = true;			
			return true;

		}

		/// <summary>
		/// The readers run in this order, and the first one that returns false stops the rest. Any
		/// exception is turned into a message with its stack trace.
		/// </summary>
		public bool MdbLesen()
		{
			try
			{
				if (!AbdeckungenLesen())
					return false;

				if (!PolygoneLesen())
					return false;

				if (!PolylinienLesen())
					return false;

				if (!SymboleLesen())
					return false;

				if (!TexteLesen())
					return false;

				return true;
			}
			catch (Exception ex)
			{
				m_ErrAus = $"{ex.Message}\n{ex.StackTrace}";
				return false;
			}
		}

		/// <summary>
		/// The pointers act as out parameters. The query takes the polygon or polygons listed in
		/// EinSQLENum, other than the shadow enum, that have the largest Area, and returns the
		/// extent of their points in ring 1. EinSQLENum is pasted as text into IN ( ), so it must
		/// already be a valid SQL list.
		/// </summary>
		public unsafe bool GibMinMaxAnsichtsfenster(double* XMin, double* XMax, double* YMin, double* YMax)
		{
			string AbfrageObjektGrafisch = string.Format("SELECT min(Rechts) as XMin, max(Rechts) as XMax, min(Hoch) as YMin, max(Hoch) as YMax "
				+ "FROM T_Polygon e, T_Punkte_Innenliegende_Flaechen p "
				+ "WHERE e.enum = p.enum AND p.UmringNr = 1 "
				+ "AND e.enum in ( {0} ) AND e.enum <> {1} "
				+ "AND e.Area = ("
				+ "    SELECT max(area) "
				+ "    FROM T_Polygon e, T_Punkte_Innenliegende_Flaechen p "
				+ " 	  WHERE    e.enum = p.enum "
				+ "    AND p.UmringNr = 1  "
				+ "    AND e.enum in ( {0} ) "
				+ "    AND e.enum <> {1} "
				+ ")", EinSQLENum, ENumSchatten);

			System.Data.OleDb.OleDbDataReader DbObjektGrafischLesen = null;
			System.Data.OleDb.OleDbCommand DbCmdLesen = null;
			bool FlagFound = false;

			try
			{
				DbCmdLesen = m_MdbLesen.CreateCommand();
				DbCmdLesen.CommandText = AbfrageObjektGrafisch;
				DbObjektGrafischLesen = DbCmdLesen.ExecuteReader();

				if (DbObjektGrafischLesen.Read())
				{
					*XMin = Convert.ToDouble(DbObjektGrafischLesen["XMin"]);
					*YMin = Convert.ToDouble(DbObjektGrafischLesen["YMin"]);
					*XMax = Convert.ToDouble(DbObjektGrafischLesen["XMax"]);
					*YMax = Convert.ToDouble(DbObjektGrafischLesen["YMax"]);
					FlagFound = true;
				}
			}
			catch (Exception ex)
			{
				m_ErrAus = $"kann MinMax nicht ermitteln\n{ex.Message}\n{ex.StackTrace}";
				return false;
			}
			finally
			{
				DbObjektGrafischLesen?.Close();
			}

			// The sheet centre is the middle of that extent, so X from 0 to 200 and Y from 50 to
			// 150 gives (100, 100).
			m_WUr = new Punkt(0.5 * (*XMin + *XMax), 0.5 * (*YMin + *YMax));

			m_AM_Masstab = m_EinMasstab;
			// A scale of 0 means the scale must be derived. The origin becomes the centre of the
			// two sheet corners, and the larger of the width and height ratios (sheet size over
			// data extent) times 1000 becomes the scale. For example, a sheet 400 wide over data
			// 200 wide gives 2, a height ratio of 1.5 loses, and the scale becomes 2000.
			if (m_EinMasstab == 0.0)
			{
				m_EinKooUr = new Punkt(0.5 * (EinPunktLinksUnten.x + EinPunktRechtsOben.x), 0.5 * (EinPunktLinksUnten.y + EinPunktRechtsOben.y));

				double KantX = (EinPunktRechtsOben.x - EinPunktLinksUnten.x) / (*XMax - *XMin);
				double KantY = (EinPunktRechtsOben.y - EinPunktLinksUnten.y) / (*YMax - *YMin);

				if (KantX > KantY)
				{
					m_EinMasstab = KantX * 1000.0;
				}
				else
				{
					m_EinMasstab = KantY * 1000.0;
				}

				m_AM_Masstab = m_EinMasstab;
			}

			return FlagFound;
		}

		/// <summary>
		/// Finds the polygon elements in EinSQLENum that have a point at the smallest Rechts value,
		/// which is the leftmost point. If several enums tie, only the first row read is taken. The
		/// method returns false when no row is found or the query fails.
		/// </summary>
		public bool SchattierungsRahmenErmitteln()
		{
			string AbfrageSchattierung = string.Format("Select distinct e.enum "
			+ "from T_Elemente e, T_Polygon y, T_Punkte p "
			+ "where e.enum = y.enum and y.enum = p.enum "
			+ "and e.enum in ( {0} )"
			+ "and Rechts = ("
			+ "   Select min(p.Rechts) "
			+ "   from   T_Elemente e, T_Polygon y, T_Punkte p "
			+ "   where   e.enum = y.enum "
			+ "   and y.enum = p.enum "
			+ "   and e.enum in ( {0} )"
			+ ")"
			, EinSQLENum);

			System.Data.OleDb.OleDbDataReader DbSchattierungLesen = null;
			System.Data.OleDb.OleDbCommand DbCmdSchattierungLesen = null;
			bool FlagEnum = false;

			try
			{
				DbCmdSchattierungLesen = m_MdbLesen.CreateCommand();
				DbCmdSchattierungLesen.CommandText = AbfrageSchattierung;
				DbSchattierungLesen = DbCmdSchattierungLesen.ExecuteReader();
				if (DbSchattierungLesen.Read())
				{
					m_ENumSchatten = Convert.ToInt32(DbSchattierungLesen["ENum"]);
					FlagEnum = true;
				}
			}
			catch (Exception ex)
			{
				m_ErrAus = $"kann Schattierungsrahmen nicht ermitteln\n{ex.Message}\n{ex.StackTrace}";
				return false;
			}
			finally
			{
				DbSchattierungLesen?.Close();
			}

			return FlagEnum;
		}


        public string EinOptSachbearbeiter
		{
			set { m_EinSachbearbeiter = value; }
		}

        public Punkt EinOptKooUrsprung { set { m_EinKooUr = value; } }

        /// <summary>
        /// Masstab kann mit 0.0 vorgegegben werden, dann wird der Masstab neu bestimmt aus ur, ro 
        /// </summary>
        public double EinOptMasstab { set { m_EinMasstab = value; } }

        /// <summary>
        /// der vorgegebene oder ermittelte Masstab der MDB
        /// </summary>
        public double AusMasstab { get { return m_AM_Masstab; } set { m_AM_Masstab = value; } }


        /// <summary>
        /// No exception escapes from here, so callers must check AusStatus. Schliessen runs after
        /// any failed step unless an exception was thrown first. The legend heading is written only
        /// when a heading text is set.
        /// </summary>
        public void SdfSchreiben()
		{
			try
			{
				bool bret = Init();
				if (bret) bret = MdbLesen();
				if (bret && !string.IsNullOrEmpty(m_LegInfo.EinUeberschrift)) bret = LegendenUeberschrift(m_LegInfo.Plu);
				Schliessen();
			}
			catch (Exception ex)
			{
				m_ErrAus = $"{ex.Message}\n{ex.StackTrace}";
			}
		}

		public void Schliessen()
		{
			// Each resource is closed only if it exists or is open. Clearing m_IstInit lets the
			// next Init build everything again.
			if (m_MdbLesen != null && m_MdbLesen.State == System.Data.ConnectionState.Open)
				m_MdbLesen.Close();
			if (m_Fdo != null)
				m_Fdo.VerbindungSchliessen();
			m_MGERegeln.MdbSchliessen();
			m_IstInit = false;
		}

		/// <summary>
		/// Writes the heading text at PUr, then a closed rectangle anchored at the legend's Plu
		/// corner that reaches up to the heading. The text and every corner go through Trans with
		/// the same sheet centre, origin and scale, so they line up in map coordinates.
		/// </summary>
		private bool LegendenUeberschrift(Punkt PUr)
		{
			SFdoProp prop = new SFdoProp();
			prop.ENum = $"-{m_ENumNext++}";
			prop.D1 = 0.0;
			// A vertical legend turns the heading text to 270 degrees.
			if (m_LegInfo.EinAusrichtung == eAusrichtung.Vertikal)
				prop.D1 = 270.0;
			// The heading height grows with the scale, so a height of 5 at scale 2000 becomes 10.
			double texthoehe = m_LegInfo.EinTexthoehe_Ueberschrift * m_EinMasstab / 1000.0;
			prop.D2 = texthoehe;
			prop.D3 = texthoehe;
			prop.T1 = m_LegInfo.EinUeberschrift;
			prop.T2 = "Arial";
			prop.T3 = "Left";
			prop.T4 = "Bottom";
			prop.Thema = m_LegInfo.ThemaTexte;

			Punkt pText = PUr.Trans(m_WUr, m_EinKooUr, m_EinMasstab);
			if (!m_Fdo.SchreibeText("Text", pText, prop))
			{
				m_ErrAus = m_Fdo.m_ErrAus;
				return false;
			}

			double dHoehe;
			double dBreite;
			// The frame height is 1.5 times the heading height plus the distance from Plu to PUr,
			// measured along y for horizontal and along x for vertical. For example, 4 * 1.5 + (30
			// - 10) gives 26.
			if (m_LegInfo.EinAusrichtung == eAusrichtung.Horizontal)
			{
				dHoehe = m_LegInfo.EinTexthoehe_Ueberschrift * 1.5 + PUr.y - m_LegInfo.Plu.y;
				dBreite = m_LegInfo.LB_Breite;
			}
			else
			{
				dHoehe = m_LegInfo.EinTexthoehe_Ueberschrift * 1.5 + PUr.x - m_LegInfo.Plu.x;
				dBreite = m_LegInfo.LB_Breite;
			}

			// The first corner is repeated as the last point to close the ring. The corners are
			// placed by LegPunktSchieben, so a vertical legend's frame is turned as well.
			ArrayList umring = new ArrayList();
			umring.Add(m_LegInfo.Plu.Trans(m_WUr, m_EinKooUr, m_EinMasstab));
			umring.Add(LegPunktSchieben(m_LegInfo.Plu, 0.0, dHoehe).Trans(m_WUr, m_EinKooUr, m_EinMasstab));
			umring.Add(LegPunktSchieben(m_LegInfo.Plu, dBreite, dHoehe).Trans(m_WUr, m_EinKooUr, m_EinMasstab));
			umring.Add(LegPunktSchieben(m_LegInfo.Plu, dBreite, 0.0).Trans(m_WUr, m_EinKooUr, m_EinMasstab));
			umring.Add(m_LegInfo.Plu.Trans(m_WUr, m_EinKooUr, m_EinMasstab));

			prop = new SFdoProp();
			prop.ENum = $"-{m_ENumNext++}";
			prop.Thema = m_ThemaAnsichtsfenster;
			if (!m_Fdo.SchreibePolygon("Polygon", umring, prop))
			{
				m_ErrAus = m_Fdo.m_ErrAus;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Moves a point by offsets scaled with the legend's Skalierfaktor. In horizontal mode the
		/// offsets are used as given. In vertical mode they are turned a quarter turn clockwise: dY
		/// runs along +x and dX along -y. For example, factor 2, dX 10 and dY 5 give (x + 10, y -
		/// 20).
		/// </summary>
		private Punkt LegPunktSchieben(Punkt PUr, double dX, double dY)
		{
			double faktor = m_LegInfo.Skalierfaktor;
			if (m_LegInfo.EinAusrichtung == eAusrichtung.Horizontal)
				return new Punkt(PUr.x + faktor * dX, PUr.y + faktor * dY);
			else
				return new Punkt(PUr.x + faktor * dY, PUr.y - faktor * dX);
		}

		public Punkt EinPunktLinksUnten { get { return m_EinPunktLinksUnten; } set { m_EinPunktLinksUnten = value; } }

		public Punkt EinPunktRechtsOben { get { return m_EinPunktRechtsOben; } set { m_EinPunktRechtsOben = value; } }


		public List<string> EinTextfelder
		{
			// The caller's list itself is padded with empty strings up to 10 entries, and longer
			// lists are kept whole.
			set { 
				m_EinTextfelder = value;
				while (m_EinTextfelder.Count < 10)
					m_EinTextfelder.Add("");
			}
		}

		public string EinOptSonderplan
		{
			get { return m_EinSonderplan; }
			set { m_EinSonderplan = value; }
		}

		public string Ein_dranoFenMdb
		{
			get { return m_EinCvMdb; }
			set { m_EinCvMdb = value; }
		}
	
		public List<string> EinLegendenTitel
		{
			get { return m_EinLegendeTexte; }
			set { m_EinLegendeTexte = value; }
		}

		public List<LegendenEintrag> EinLegendenEintraege
		{
			get { return m_EinLegendenEintragListe; }
			set { m_EinLegendenEintragListe = value; }
		}

		public string AusStatus
		{
			get { return m_ErrAus; }
			set { m_ErrAus = value; }
		}

		public PunktMinMax AusFensterKarte
		{
			get { return m_MinMaxZ; }
		}

		public PunktMinMax AusFensterBlatt
		{
			get { return m_MinMaxW; }
		}

		public PunktMinMax AusFensterSchatten
		{
			get { return m_MinMaxSchatten; }
			set { m_MinMaxSchatten = value; }
		}

		public String EinSQLENum
		{
			get { return m_EinSQLENum; }
			set { m_EinSQLENum = value; }
		}

		public String EinMdbPfad
		{
			set { m_EinMdbPfad = value; }
		}

		public String EinSdfPfad
		{
			set { m_EinSdfPfad = value; }
		}

		public String EinMGERegelnVorlage
		{
			set { m_EinMGERegelnVorlage = value; }
		}

		public String EinObjektBezeichner
		{
			set { m_EinObjektBezeichner = value; }
		}

		private CFdoDienste.eFdoProvider m_FdoProvider;
		private bool m_IstInit;

		private string m_EinMdbPfad;
		private string m_EinSdfPfad;
		private string m_EinMGERegelnVorlage;
		private string m_EinSachbearbeiter;
		private Punkt m_EinKooUr;
		private double m_EinMasstab;
		private bool m_EinSDFErzeugen;
		private string m_EinObjektBezeichner;
		private List<string> m_EinTextfelder;

		/// <summary>
		/// The status text is reset to "ok" by Init, and each failing step overwrites it with its
		/// own message.
		/// </summary>
		private string m_ErrAus;

		private System.Data.OleDb.OleDbConnection m_MdbLesen;
		private CMGERegeln m_MGERegeln;
		private CFdoDienste m_Fdo;

		private Punkt m_WUr; // WBlatt
		private PunktMinMax m_MinMaxW;
		private PunktMinMax m_MinMaxZ;
		private int m_ENumNext;

		public bool m_IstDruckRahmen;
		public string m_ThemaAnsichtsfenster;

		private int m_ENumBlattRahmen;
		private int m_ENumSchatten;
		private string m_WktBlattRahmen;
		/// <summary>
		/// This is the scale reported by AusMasstab. GibMinMaxAnsichtsfenster copies the given or
		/// derived scale into it.
		/// </summary>
		private double m_AM_Masstab;
		public Dolmetscher EinDolmetscher;
		private Punkt m_EinPunktLinksUnten;
		private Punkt m_EinPunktRechtsOben;
		private string m_EinSonderplan;
		private string m_EinCvMdb;
		private string m_EinSQLENum;
		public DB m_DbMapGuide;
		private List<string> m_EinLegendeTexte;
		private List<LegendenEintrag> m_EinLegendenEintragListe;
		public LegendenInfo m_LegInfo;
		private PunktMinMax m_MinMaxSchatten;
	}

}
