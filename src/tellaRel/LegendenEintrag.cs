namespace tellaRel
{
	/// <summary>One entry of the legend; the files hold it in lists and read none of its members.</summary>
	public class LegendenEintrag
	{
	}
}
