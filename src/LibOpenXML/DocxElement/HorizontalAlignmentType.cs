/*
 * Horizontal alignment choices, numbered from None = 0 to Block = 4.
 */
namespace cz.belletix.LibOpenXML.DocxElement
{
    public enum HorizontalAlignmentType
    {
        None = 0,
        Left= 1,
        Center = 2,
        Right = 3,
        Block = 4
    }
}
