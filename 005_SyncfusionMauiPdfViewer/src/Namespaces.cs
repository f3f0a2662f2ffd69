// The viewer's own sub-namespaces that its files import. They hold nothing the viewer calls;
// each marker type only makes its namespace exist so that the imports bind.

namespace Syncfusion.Maui.PdfViewer.Accessibility { internal static class NamespaceMarker { } }

namespace Syncfusion.Maui.PdfViewer.Automation { internal static class NamespaceMarker { } }

namespace Syncfusion.Maui.PdfViewer.Automation.AutomationPeers { internal static class NamespaceMarker { } }

namespace Syncfusion.Maui.PdfViewer.Automation.Constants
{
    /// <summary>
    /// Automation ids of the viewer, imported with <c>using static</c>.
    /// </summary>
    internal static class PdfViewerAutomationIds { }
}

namespace Syncfusion.Maui.PdfViewer.DigitalSignature { internal static class NamespaceMarker { } }

namespace Syncfusion.Maui.PdfViewer.Helpers
{
    /// <summary>
    /// Resource lookups, imported with <c>using static</c>; the viewer reads its strings through SfPdfViewerResources.
    /// </summary>
    internal static class ResourceManagerHelper { }
}

namespace Syncfusion.Maui.PdfViewer.Interface { internal static class NamespaceMarker { } }

namespace Syncfusion.Maui.PdfViewer.Internal { internal static class NamespaceMarker { } }

// A namespace rather than a type: it is only aliased (PdfViewerController.Features.Impl.cs), and a type
// named Color here would clash with MAUI's Color in the files that import Syncfusion.Maui.PdfViewer.Internal.
namespace Syncfusion.Maui.PdfViewer.Internal.Color { internal static class NamespaceMarker { } }

namespace Syncfusion.Maui.PdfViewer.Internal.ContextMenu { internal static class NamespaceMarker { } }

namespace Syncfusion.Maui.PdfViewer.Internals { internal static class NamespaceMarker { } }

namespace Syncfusion.Maui.PdfViewer.Localization { internal static class NamespaceMarker { } }

namespace Syncfusion.Maui.PdfViewer.NavigationServices { internal static class NamespaceMarker { } }

namespace Syncfusion.Maui.PdfViewer.Platform { internal static class NamespaceMarker { } }

namespace Syncfusion.Maui.PdfViewer.Platform.Windows { internal static class NamespaceMarker { } }

namespace Syncfusion.Maui.PdfViewer.Resources { internal static class NamespaceMarker { } }
