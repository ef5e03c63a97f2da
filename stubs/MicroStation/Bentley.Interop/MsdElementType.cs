// Stand-in for Bentley.Interop.MicroStationDGN.MsdElementType: MicroStation's element type numbers.
namespace Bentley.Interop.MicroStationDGN
{
    /// <summary>
    /// Only part of MicroStation's element type list is named here; the interop enum also names
    /// other element types that this one leaves out.
    /// </summary>
    public enum MsdElementType
    {
        msdElementTypeCellLibraryHeader = 1,
        msdElementTypeCellHeader = 2,
        msdElementTypeLine = 3,
        msdElementTypeLineString = 4,
        msdElementTypeShape = 6,
        msdElementTypeTextNode = 7,
        msdElementTypeComplexString = 12,
        msdElementTypeComplexShape = 14,
        msdElementTypeEllipse = 15,
        msdElementTypeArc = 16,
        msdElementTypeText = 17,
        msdElementTypeSurface = 18,
        msdElementTypeSolid = 19,
        msdElementTypePointString = 22,
        msdElementTypeCone = 23,
        msdElementTypeBsplineSurface = 24,
        msdElementTypeBsplineCurve = 27,
        msdElementTypeDimension = 33,
        msdElementTypeSharedCellDefinition = 34,
        msdElementTypeSharedCell = 35,
        msdElementTypeMultiLine = 36,
        msdElementTypeTag = 37,
        msdElementTypeRasterHeader = 87,
        msdElementTypeRasterFrame = 94,
        msdElementTypeView = 98,
        msdElementTypeReferenceAttachment = 100,
        msdElementTypeMeshHeader = 105,
        msdElementTypeNamedGroupHeader = 110,
    }
}
