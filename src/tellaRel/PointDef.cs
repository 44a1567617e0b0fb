/*
 * Holds thirteen point style strings, three preset by the constructor, and joins all of them in
 * declaration order into an Id.
 */
namespace tellaRel
{
    public class PointDef
    {
        public string BackgroundColor;
        public string Color;
        public string FillPattern;
        public string ForegroundColor;
        public string LineStyle;
        public string LineUnit;
        public string MarkUnit;
        public string Rotation;
        public string Shape;
        public string SizeContext;
        public string SizeX;
        public string SizeY;
        public string Thickness;

        public string Id
        {
            get
            {
                return BackgroundColor + Color + FillPattern + ForegroundColor + LineStyle + LineUnit + MarkUnit +
                       Rotation + Shape + SizeContext + SizeX + SizeY + Thickness;
            }
        }

        /// <summary>
        /// Rotation, SizeX and SizeY start as fixed codes, so they appear in Id unless a caller
        /// overwrites them.
        /// </summary>
        public PointDef()
        {
            Rotation = "D1";
            SizeX = "D2";
            SizeY = "D3";
        }
    }
}
