// Stands in for namespaces of Syncfusion.Maui.Core that the PDF viewer imports but takes nothing from: each holds
// only this marker, so that the imports bind.

namespace Syncfusion.Maui.Accessibility
{
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Maui.Presentation
{
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Maui.PmiObjectModel
{
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Maui.PmiObjectModel.Interactive
{
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Maui.Viewport.Internal
{
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Maui.Core.Carousel
{
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Maui.Core.Converters
{
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Maui.Core.Engine
{
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Maui.Core.Extensions
{
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Maui.Core.Graphics
{
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Maui.Core.Helpers
{
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Maui.Core.Primitives
{
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Maui.Core.Utility
{
    public static class NamespaceMarker
    {
    }
}

namespace Syncfusion.Maui.Core.Internals.HandlersAndPlatform
{
    public static class NamespaceMarker
    {
    }
}
