// Stand-in for the Syncfusion.Pdf namespaces the viewer imports and calls nothing in, and for
// Syncfusion.PdfViewer.Base(.Searching), imported the same way.
namespace Syncfusion.Pdf.Annotations
{
    /// <summary>
    /// Each namespace here holds only an empty internal marker class, so that imports compile; in
    /// Syncfusion's library these namespaces hold public types, such as PdfGrid in
    /// Syncfusion.Pdf.Grid.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Barcode
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Collections
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Color
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Exporting
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Exporting.XFdf
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Graphics.ColorSpace
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Grid
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.IO
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Lists
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Parsing.Outlines
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Structures
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Xfa
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Xmp
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.PdfViewer.Base
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.PdfViewer.Base.Searching
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Security.Cryptography
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Security.DataSign
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Security.DataSign.Pkcs
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Pdf.Interactive.DigitalSignature
{
    internal static class NamespaceMarker
    {
    }
}
