using Microsoft.Maui.Storage;
using System;

namespace Obvolix.Services
{
    /// <summary>
    /// The documents folder comes from the .NET MyDocuments special folder rather than a MAUI
    /// storage API.
    /// </summary>
    static class FileService
    {
        // Utilisation directe des pure .NET SpecialFolders, cela fonctionne sur Android/iOS/Windows sans dépendance cassée
        internal static string GetDocumentDirectory() => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    }
}
