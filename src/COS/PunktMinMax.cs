namespace COS
{
	/// <summary>
	/// The least and greatest x and y of the points it is given; empty until the first one.
	/// </summary>
	public class PunktMinMax
	{
		public double XMin = double.MaxValue;
		public double XMax = double.MinValue;
		public double YMin = double.MaxValue;
		public double YMax = double.MinValue;

		public void Erweitern(Punkt P)
		{
			XMin = System.Math.Min(XMin, P.x);
			XMax = System.Math.Max(XMax, P.x);
			YMin = System.Math.Min(YMin, P.y);
			YMax = System.Math.Max(YMax, P.y);
		}
	}
}
