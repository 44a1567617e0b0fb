/*
 * Declares a class with only an empty public parameterless constructor.
 */
namespace tellaRel
{
  public class CMapGuideDienste
  {
    public CMapGuideDienste()
    {
    }
  }

  
}
