/*
 * Writes each page of the PDF named by the first argument to a numbered PNG, printing each file's
 * name.
 */
using Syncfusion.Maui.PdfToImageConverter;

using var converter = new PdfToImageConverter(File.OpenRead(args[0]));
var pages = converter.Convert()!;
for (int i = 0; i < pages.Length; i++)
{
    // Page numbers start at 1, so "report.pdf" gives report-1.png, report-2.png and so on in the
    // working directory.
    using var file = File.Create($"{Path.GetFileNameWithoutExtension(args[0])}-{i + 1}.png");
    pages[i].CopyTo(file);
    Console.WriteLine(file.Name);
}
