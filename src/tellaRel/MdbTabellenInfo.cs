namespace tellaRel
{
	/// <summary>Listed by MdbDienste.AusMdbTabellen; the files read none of its members.</summary>
	public class MdbTabellenInfo
	{
	}
}
