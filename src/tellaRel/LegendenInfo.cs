using COS;

namespace tellaRel
{
	public enum eAusrichtung
	{
		Horizontal,
		Vertikal
	}

	/// <summary>
	/// The legend's layout: its heading, lower-left point and width on the sheet.
	/// </summary>
	public class LegendenInfo
	{
		public string EinUeberschrift;
		public double EinTexthoehe_Ueberschrift;
		public eAusrichtung EinAusrichtung;
		public string ThemaTexte;
		public Punkt Plu;
		public double LB_Breite;
		/// <summary>
		/// Multiplies every shift of LegPunktSchieben, so it starts at 1.
		/// </summary>
		public double Skalierfaktor;

		public LegendenInfo()
		{
			Plu = new Punkt();
			Skalierfaktor = 1.0;
		}
	}
}
