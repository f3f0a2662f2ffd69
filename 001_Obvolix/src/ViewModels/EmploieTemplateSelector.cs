/*
 * Returns FilledTemplate for an Emploie whose idclace is not Guid.Empty, and EmptyTemplate for an
 * empty-Guid slot or for any other item.
 */
using Microsoft.Maui.Controls;

namespace Obvolix.ViewModels
{
    public class EmploieTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? FilledTemplate { get; set; }
        public DataTemplate? EmptyTemplate { get; set; }

        protected override DataTemplate? OnSelectTemplate(object item, BindableObject container)
        {
            return item is Models.Emploie e ? (!Guid.Empty.Equals(e.idclace)) ? FilledTemplate : EmptyTemplate : EmptyTemplate;
        }
    }

}
