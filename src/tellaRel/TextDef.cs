/*
 * Holds twelve text style strings, seven preset by the constructor, and joins them in declaration
 * order into an Id.
 */
namespace tellaRel
{
    public class TextDef
    {
        public string BackgroundColor;
        public string BackgroundStyle;
        public string FontName;
        public string ForegroundColor;
        public string HorizontalAlignment;
        public string Rotation;
        public string SizeContext;
        public string SizeX;
        public string SizeY;
        public string Text;
        public string Unit;
        public string VerticalAlignment;

        public string Id
        {
            get
            {
                return BackgroundColor + BackgroundStyle + FontName + ForegroundColor + HorizontalAlignment +
                       Rotation + SizeContext + SizeX + SizeY + Text + Unit + VerticalAlignment;
            }
        }

        /// <summary>
        /// Rotation and the sizes get bare codes, as in PointDef.
        /// </summary>
        public TextDef()
        { 
            Rotation = "D1";
            SizeX = "D2";
            SizeY = "D3";
            // Doubled quotes in these verbatim literals keep quote characters in the stored value,
            // and so in Id.
            Text = @"""T1""";
            FontName = @"""T2""";
            HorizontalAlignment = @"""T3""";
            VerticalAlignment = @"""T4""";
        }
    }
}
