namespace tellaRel
{
	/// <summary>Held by SdfAusMdb as m_DbMapGuide; the files read none of its members.</summary>
	public class DB
	{
	}
}
