namespace tellaRel
{
	/// <summary>Handed to SdfAusMdb as EinDolmetscher; the files read none of its members.</summary>
	public class Dolmetscher
	{
	}
}
