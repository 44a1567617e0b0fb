/*
 * Holds eight area style strings and joins them, in declaration order, into an Id.
 */
namespace tellaRel
{
    public class AreaDef
    {
        public string BackgroundColor;
        public string Color;
        public string FillPattern;
        public string ForegroundColor;
        public string LineStyle;
        public string SizeContext;
        public string Thickness;
        public string Unit;

        public string Id
        {
            // Null fields contribute no text to the joined result.
            get { return BackgroundColor + Color + FillPattern + ForegroundColor + LineStyle + SizeContext + Thickness + Unit; }
        }
    }
}
