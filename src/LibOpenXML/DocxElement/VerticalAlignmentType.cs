/*
 * Vertical alignment choices, numbered from None = 0 to Bottom = 3.
 */
namespace cz.belletix.LibOpenXML.DocxElement
{
    public enum VerticalAlignmentType
    {
        None = 0,
        Top= 1,
        Middle = 2,
        Bottom = 3
    }
}
