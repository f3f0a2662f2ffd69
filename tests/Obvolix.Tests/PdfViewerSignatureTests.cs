using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using PdfSharp.Pdf;
using Syncfusion.Maui.PdfViewer;
using Syncfusion.Pdf.Security;

namespace Obvolix.Tests;

/// <summary>
/// Signatures in the PDF viewer of the app's PDF page: a signature drawn on the pad into a signature field, the
/// document signed with a certificate, its signatures validated.
/// </summary>
public class PdfViewerSignatureTests : AppTestHost
{
    /// <summary>A page of text with two signature fields, "approval" at 100,312 and "witness" at 350,312 (200x80 from the top left).</summary>
    static MemoryStream FormWithSignatureFields()
    {
        var document = new PdfDocument();
        var page = TextPage(document, "BT /F1 14 Tf 72 700 Td (Please sign below) Tj ET\n");
        var fields = new PdfArray(document);
        var annotations = new PdfArray(document);
        foreach (var (name, left) in new[] { ("approval", 100), ("witness", 350) })
        {
            var field = new PdfDictionary(document);
            field.Elements.SetName("/Type", "/Annot");
            field.Elements.SetName("/Subtype", "/Widget");
            field.Elements.SetName("/FT", "/Sig");
            field.Elements.SetString("/T", name);
            field.Elements.SetInteger("/F", 4);
            field.Elements["/Rect"] = new PdfArray(document, new PdfReal(left), new PdfReal(400), new PdfReal(left + 200), new PdfReal(480));
            field.Elements["/P"] = page.Reference!;
            document.Internals.AddObject(field);
            fields.Elements.Add(field.Reference!);
            annotations.Elements.Add(field.Reference!);
        }
        page.Elements["/Annots"] = annotations;
        var form = new PdfDictionary(document);
        form.Elements["/Fields"] = fields;
        document.Internals.AddObject(form);
        document.Internals.Catalog.Elements["/AcroForm"] = form.Reference;
        var stream = new MemoryStream();
        document.Save(stream, false);
        return stream;
    }

    /// <summary>A self-signed certificate with its private key, as a PKCS#12 file with the password "secret".</summary>
    static byte[] Certificate(string name)
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=" + name, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        return certificate.Export(X509ContentType.Pfx, "secret");
    }

    /// <summary>Shows the PDF in the app's PDF page, opened as the resource library opens a lesson's file, and waits until its fields are shown.</summary>
    void Open(MemoryStream pdf)
    {
        StartAtHome(CopyOf(SetUp.Value));
        var path = Path.Combine(host.DataDir, "contract.pdf");
        File.WriteAllBytes(path, pdf.ToArray());
        Run(async () => { await new EducRessources { filepath = path }.OpenRessource(); return 0; });
        Shows("PdfPageContentView = image");
        WaitForFields();
    }

    /// <summary>
    /// The page takes touches once its fields' views and the layer that takes its touches are laid over it, and no busy
    /// indicator covers it (a loaded document's page shows one until it is drawn).
    /// </summary>
    void WaitForFields() => Assert.True(host.WaitFor(() => OnViewer(v => v.GetVisualTreeDescendants().OfType<VisualElement>().Where(view => view.Width > 0 && view.IsVisible)
        .Select(view => view.GetType().Name).ToList()) is var views && views.Count(name => name == "SignatureWidgetView") == 2 && views.Contains("AnnotationContainerExt") && !views.Contains("BusyIndicator")));

    SfPdfViewer Viewer => host.Invoke(() => (SfPdfViewer)((PDFViewPage)host.CurrentPage!).Content);

    T OnViewer<T>(Func<SfPdfViewer, T> read) => host.Invoke(() => read(Viewer));

    SignatureFormField Field(string name) => OnViewer(v => v.FormFields.OfType<SignatureFormField>().Single(f => f.Name == name));

    void OnViewer(Action<SfPdfViewer> act) => host.Invoke(() => { act(Viewer); return 0; });

    /// <summary>Signs the field with the certificate through SignAsync; the signed field, or null and the failure raised.</summary>
    (SignatureFormField? Signed, SigningFailedEventArgs? Failure) Sign(string field, byte[] certificate, string password = "secret")
    {
        SigningFailedEventArgs? failure = null;
        EventHandler<SigningFailedEventArgs> failed = (_, e) => failure ??= e;
        OnViewer(v => { v.DigitalSignatureSettings.EnableSigning = true; v.SigningFailed += failed; });
        var signed = Run(() => Viewer.SignAsync(new SigningOptions { SignatureField = Field(field), CertificateStream = new MemoryStream(certificate), CertificatePassword = password, SignerName = "Amina Benali", Reason = "Approved" }));
        OnViewer(v => v.SigningFailed -= failed);
        return (signed, failure);
    }

    List<PdfSignatureValidationResult> Validate()
    {
        OnViewer(v => v.DigitalSignatureSettings.EnableValidation = true);
        return Run(() => Viewer.ValidateSignaturesAsync()).ToList();
    }

    [Fact]
    public void ASignatureDrawnIntoAFieldIsSignedWithACertificateAndValidUntilTheSignedBytesChange()
    {
        Open(FormWithSignatureFields());
        // A tap on the field opens the pad; the strokes drawn on it go into the field once applied.
        Do("touch 1 200 350", "Draw Signature");
        Assert.True(host.WaitFor(() => OnViewer(v => v.GetVisualTreeDescendants().OfType<VisualElement>().Any(pad => pad.GetType().Name == "SfSignaturePad" && pad.Width > 0))));
        Do("drag DrawSignaturePadContainer 20 12 120 30");
        Do("drag DrawSignaturePadContainer 60 28 220 10");
        Do("tap DrawSignatureApplyButton", "!Draw Signature");
        var ink = Assert.IsType<InkAnnotation>(Field("approval").Signature);
        Assert.Equal(2, ink.PointsCollection.Count);
        Assert.Null(Field("witness").Signature);
        Assert.Equal([ink], OnViewer(v => v.Annotations.ToList()));

        var (signed, failure) = Sign("approval", Certificate("Amina Benali"));
        Assert.Null(failure);
        Assert.True(signed!.IsSigned);
        Assert.False(Field("witness").IsSigned);
        // The signed file holds the drawn signature, once.
        Assert.Equal(["InkAnnotation"], OnViewer(v => v.Annotations.Select(a => a.GetType().Name).ToList()));
        var result = Assert.Single(Validate());
        Assert.Equal((SignatureStatus.Valid, false), (result.SignatureStatus, result.IsDocumentModified));
        Assert.Equal("CN=Amina Benali", result.Certificates[0].Subject);

        // The saved file changed by one signed byte (in the comment of its second line) no longer validates.
        var saved = new MemoryStream();
        OnViewer(v => v.SaveDocument(saved));
        var bytes = saved.ToArray();
        bytes[Array.IndexOf(bytes, (byte)'\n') + 2] ^= 1;
        Run(async () => { await Viewer.LoadDocumentAsync(new MemoryStream(bytes)); return 0; });
        WaitForFields();
        result = Assert.Single(Validate());
        Assert.Equal((SignatureStatus.Invalid, true), (result.SignatureStatus, result.IsDocumentModified));

        // One straight stroke is drawn into the other field too.
        Do("touch 1 450 350", "Draw Signature");
        Do("drag DrawSignaturePadContainer 20 100 220 100");
        Do("tap DrawSignatureApplyButton", "!Draw Signature");
        var line = Assert.IsType<InkAnnotation>(Field("witness").Signature);
        Assert.All(line.PointsCollection.SelectMany(stroke => stroke), value => Assert.True(float.IsFinite(value)));
    }

    /// <summary>A wrong password, a signed field and no certificate are refused with their errors; the field stays unsigned.</summary>
    [Fact]
    public void SigningIsRefusedWithAWrongPasswordASignedFieldOrNoCertificate()
    {
        Open(FormWithSignatureFields());
        var certificate = Certificate("Amina Benali");
        var (signed, failure) = Sign("approval", certificate, "wrong");
        Assert.Equal((null, SigningErrorType.InvalidCertificate), (signed, failure!.ErrorType));
        Assert.False(Field("approval").IsSigned);
        Assert.NotNull(Sign("approval", certificate).Signed);
        Assert.Equal(SigningErrorType.FieldAlreadySigned, Sign("approval", certificate).Failure!.ErrorType);
        SigningFailedEventArgs? missing = null;
        OnViewer(v => v.SigningFailed += (_, e) => missing = e);
        Assert.Null(Run(() => Viewer.SignAsync(new SigningOptions { SignatureField = Field("witness") })));
        Assert.Equal(SigningErrorType.MissingCertificateOrProvider, missing!.ErrorType);
        Assert.False(Field("witness").IsSigned);
    }

    /// <summary>Signing a signed document appends to its signed bytes: the first signature still validates, as one the document was changed after.</summary>
    [Fact]
    public void ASecondSignatureLeavesTheFirstValid()
    {
        Open(FormWithSignatureFields());
        var certificate = Certificate("Amina Benali");
        Assert.NotNull(Sign("approval", certificate).Signed);
        var (signed, failure) = Sign("witness", Certificate("Karim Haddad"));
        Assert.Null(failure);
        Assert.True(signed!.IsSigned);
        Assert.Equal([(SignatureStatus.Valid, true), (SignatureStatus.Valid, false)], Validate().Select(r => (r.SignatureStatus, r.IsDocumentModified)));
    }
}
