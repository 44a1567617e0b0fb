namespace COS
{
	public class Punkt
	{
		public double x;
		public double y;

		public Punkt()
		{
		}

		public Punkt(double x, double y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Maps a sheet point into map coordinates: the sheet point WUr goes to KooUr, and a sheet
		/// length becomes that length times Masstab / 1000.
		/// </summary>
		public Punkt Trans(Punkt WUr, Punkt KooUr, double Masstab)
		{
			double faktor = Masstab / 1000.0;
			return new Punkt(KooUr.x + (x - WUr.x) * faktor, KooUr.y + (y - WUr.y) * faktor);
		}
	}
}
