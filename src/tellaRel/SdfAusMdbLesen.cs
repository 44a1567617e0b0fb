/*
 * Reads the drawing's elements from the MDB one kind at a time and hands them to m_Fdo. Every kind
 * goes through ElementeLesen, which joins T_Elemente, the kind's table and T_Punkte, groups the
 * rows by ENum, maps each point into map coordinates and passes each finished element to a writer
 * delegate. Texts are only collected there and then written with a single SchreibeTexte call.
 * Every point also grows m_MinMaxW (sheet) and m_MinMaxZ (map). A failed write stops reading and
 * copies m_Fdo.m_ErrAus into m_ErrAus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using COS;

namespace tellaRel
{
	public partial class SdfAusMdb
	{
		private bool AbdeckungenLesen()
		{
			return ElementeLesen("T_Abdeckung", "", null, (punkte, prop) => m_Fdo.SchreibePolygon("Abdeckung", punkte, prop));
		}

		private bool PolygoneLesen()
		{
			return ElementeLesen("T_Polygon", "", null, (punkte, prop) => m_Fdo.SchreibePolygon("Polygon", punkte, prop));
		}

		private bool PolylinienLesen()
		{
			return ElementeLesen("T_Polylinie", "", null, (punkte, prop) => m_Fdo.SchreibePolylinie("Polylinie", punkte, prop));
		}

		private bool SymboleLesen()
		{
			return ElementeLesen("T_Symbol", ", k.Drehung, k.Groesse",
				(prop, zeile) =>
				{
					prop.D1 = Convert.ToDouble(zeile["Drehung"]);
					// Uses the same factor as Punkt.Trans: a size of 5 at Masstab 500 gives 5 *
					// 500 / 1000 = 2.5 map units. D3 repeats D2.
					prop.D2 = Convert.ToDouble(zeile["Groesse"]) * m_EinMasstab / 1000.0;
					prop.D3 = prop.D2;
				},
				(punkte, prop) => m_Fdo.SchreibeText("Symbol", (Punkt)punkte[0], prop));
		}

		private bool TexteLesen()
		{
			List<Punkt> textPunkte = new List<Punkt>();
			List<SFdoProp> textProps = new List<SFdoProp>();
			bool bret = ElementeLesen("T_Text", ", k.Text, k.Schriftart, k.Drehung, k.Hoehe",
				(prop, zeile) =>
				{
					prop.T1 = Convert.ToString(zeile["Text"]);
					prop.T2 = Convert.ToString(zeile["Schriftart"]);
					prop.D1 = Convert.ToDouble(zeile["Drehung"]);
					prop.D2 = Convert.ToDouble(zeile["Hoehe"]) * m_EinMasstab / 1000.0;
					prop.D3 = prop.D2;
				},
				(punkte, prop) =>
				{
					// Texts are only collected here, so this writer always returns true and never
					// stops ElementeLesen.
					textPunkte.Add((Punkt)punkte[0]);
					textProps.Add(prop);
					return true;
				});
			// With no texts, SchreibeTexte is never called. A failed read returns false with
			// m_ErrAus already set by ElementeLesen.
			if (!bret || textProps.Count == 0)
				return bret;
			if (!m_Fdo.SchreibeTexte("Text", textPunkte, textProps))
			{
				m_ErrAus = m_Fdo.m_ErrAus;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads the elements of one kind's table with their T_Elemente row and their points, maps
		/// each point into map coordinates, grows both windows by it, and hands each element to
		/// Schreiben. Attribute sets the kind's own values from the element's first row.
		/// </summary>
		private bool ElementeLesen(string Tabelle, string Spalten, Action<SFdoProp, OleDbDataReader> Attribute, Func<ArrayList, SFdoProp, bool> Schreiben)
		{
			// Spalten goes straight after p.Hoch, so it must start with a comma or be empty. The
			// inner join leaves out elements that have no T_Punkte rows. Ordering by ENum keeps
			// each element's rows together, which the grouping below relies on.
			string abfrage = $"SELECT e.ENum, e.Thema, e.Tooltip, p.Rechts, p.Hoch{Spalten} "
				+ $"FROM T_Elemente e, {Tabelle} k, T_Punkte p "
				+ "WHERE e.ENum = k.ENum AND k.ENum = p.ENum "
				+ "ORDER BY e.ENum, p.PktNr";

			OleDbCommand DbCmdLesen = m_MdbLesen.CreateCommand();
			DbCmdLesen.CommandText = abfrage;
			// ExecuteReader is outside the try, but once it succeeds the finally closes the reader
			// even if a conversion or Schreiben throws.
			OleDbDataReader DbElementeLesen = DbCmdLesen.ExecuteReader();

			SFdoProp prop = null;
			ArrayList punkte = null;
			bool bret = true;
			try
			{
				while (bret && DbElementeLesen.Read())
				{
					string eNum = Convert.ToString(DbElementeLesen["ENum"]);
					// A new ENum means the previous element is complete. Attribute reads only the
					// first row of each element.
					if (prop != null && prop.ENum != eNum)
					{
						bret = Schreiben(punkte, prop);
						prop = null;
					}
					if (prop == null)
					{
						prop = new SFdoProp();
						prop.ENum = eNum;
						prop.Thema = Convert.ToString(DbElementeLesen["Thema"]);
						prop.Tooltip = Convert.ToString(DbElementeLesen["Tooltip"]);
						prop.ObjektBezeichner = m_EinObjektBezeichner;
						Attribute?.Invoke(prop, DbElementeLesen);
						punkte = new ArrayList();
					}
					// With WUr (0,0), KooUr (1000,2000) and Masstab 500, the sheet point (10,20)
					// becomes (1005,2010). The sheet window grows by the sheet point and the map
					// window by the map point.
					Punkt pBlatt = new Punkt(Convert.ToDouble(DbElementeLesen["Rechts"]), Convert.ToDouble(DbElementeLesen["Hoch"]));
					Punkt pKarte = pBlatt.Trans(m_WUr, m_EinKooUr, m_EinMasstab);
					m_MinMaxW.Erweitern(pBlatt);
					m_MinMaxZ.Erweitern(pKarte);
					punkte.Add(pKarte);
				}
			}
			finally
			{
				DbElementeLesen.Close();
			}

			// The last element has no following ENum to close it, so it is written here. With no
			// rows at all, nothing is written and the result is true.
			if (bret && prop != null)
				bret = Schreiben(punkte, prop);
			if (!bret)
				m_ErrAus = m_Fdo.m_ErrAus;
			return bret;
		}
	}
}
