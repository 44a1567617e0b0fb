/*
 * Holds five line style strings and joins them, in declaration order, into an Id.
 */
namespace tellaRel
{
    public class LineDef
    {
        public string Color;
        public string LineStyle;
        public string SizeContext;
        public string Thickness;
        public string Unit;

        public string Id
        {
            get { return Color + LineStyle + SizeContext + Thickness + Unit; }
        }
    }
}
