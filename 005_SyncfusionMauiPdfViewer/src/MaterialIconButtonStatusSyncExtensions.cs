using System.ComponentModel;
using System.Runtime.CompilerServices;
#if !MACCATALYST
using Toolbar = Syncfusion.Maui.Toolbar.SfToolbar;
#endif
using IDispatcher = Microsoft.Maui.Dispatching.IDispatcher;
using FontAttributes = Microsoft.Maui.Controls.FontAttributes;
using DataTemplate = Microsoft.Maui.Controls.DataTemplate;
using Application = Microsoft.Maui.Controls.Application;
using Colors = Microsoft.Maui.Graphics.Colors;
using Color = Microsoft.Maui.Graphics.Color;
using CollectionView = Microsoft.Maui.Controls.CollectionView;
using Grid = Microsoft.Maui.Controls.Grid;
using Label = Microsoft.Maui.Controls.Label;
using Button = Microsoft.Maui.Controls.Button;
using SelectionChangedEventArgs = Microsoft.Maui.Controls.SelectionChangedEventArgs;
using ColumnDefinitionCollection = Microsoft.Maui.Controls.ColumnDefinitionCollection;
using ItemsLayout = Microsoft.Maui.Controls.ItemsLayout;

namespace Syncfusion.Maui.PdfViewer
{
    internal static class MaterialIconButtonStatusSyncExtensions
    {
        private static readonly ConditionalWeakTable<MaterialIconButton, object> handlerTable = new();

        /// <summary>
        /// Gets or creates a handler for a specific icon, avoiding circular references.
        /// </summary>
        internal static PropertyChangedEventHandler GetStatusIconSyncHandler(this MaterialIconButton icon, SignaturePanelView? owner = null)
        {
            object? handlerObj;
            if (handlerTable.TryGetValue(icon, out handlerObj))
                if (handlerObj is System.ComponentModel.PropertyChangedEventHandler handler)
                    return handler;
            PropertyChangedEventHandler newHandler = (object? sender, PropertyChangedEventArgs args) =>
                {
                    if (args.PropertyName != nameof(SignaturePanelItemContext.StatusColor))
                        return;
                    if (sender is not SignaturePanelItemContext changed)
                        return;
                    owner?.ApplyStatusColor(icon, changed.StatusColor);
                    return;
                };
            handlerTable.Add(icon, newHandler);
            return newHandler;
        }

        /// <summary>
        /// Ensures that a status sync handler exists for the icon.
        /// </summary>
        internal static void EnsureStatusIconSyncHandler(this MaterialIconButton icon, SignaturePanelView? owner = null)
        {
            GetStatusIconSyncHandler(icon, owner);
        }
    }
}
