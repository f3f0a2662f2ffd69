using System.Diagnostics.CodeAnalysis;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the display position of a sticky note annotation relative to the associated text,
    /// matching the PDF <c>C</c> array 3-point segment vocabulary.
    /// </summary>
    internal enum DisplayPosition
    {
        /// <summary>
        /// Places the sticky note at the start boundary of the associated text segment.
        /// Maps to <c>C[0]</c> in the 3-point segment.
        /// </summary>
        Start,

        /// <summary>
        /// Centers the sticky note over the midpoint of the associated text segment.
        /// Maps to <c>C[1]</c> in the 3-point segment.
        /// </summary>
        Center,

        /// <summary>
        /// Places the sticky note at the end boundary of the associated text segment.
        /// Maps to <c>C[2]</c> in the 3-point segment.
        /// </summary>
        End,

        /// <summary>
        /// Determines the display position automatically, typically defaulting to the start segment unless a specific layout requires otherwise.
        /// </summary>
        Auto,
    }

    /// <summary>
    /// Specifies the supported values for the <c>IC</c> field in sticky notes and square, circle, and free text annotations,
    /// across both Syncfusion-authored and XFDF format annotation types.
    /// </summary>
    internal enum ColorTarget
    {
        /// <summary>
        /// Indicates no <c>IC</c> target is applicable for the chosen annotation type.
        /// </summary>
        None,

        /// <summary>
        /// Corresponds to appearance-fill. Maps to <c>FillColor</c>.
        /// For square and circle annotations only. Has no representation on free text annotations.
        /// </summary>
        AppearanceFill,

        /// <summary>
        /// Corresponds to appearance-stroke. Maps to <c>Color</c>.
        /// For square, circle, free text, and sticky note annotations.
        /// </summary>
        AppearanceLine,

        /// <summary>
        /// Corresponds to general-fill. Maps to <c>FillColor</c>
        /// for square, circle, and free text annotations.
        /// </summary>
        GeneralFill,

        /// <summary>
        /// Corresponds to font-color. Maps to <c>FontColor</c>.
        /// For free text annotations only.
        /// </summary>
        FontColor,
    }

    /// <summary>
    /// Represents the supported stamp types in the Syncfusion PDF Viewer.
    /// </summary>
    public enum StampType
    {
        /// <summary>
        /// Stamp indicating approval.
        /// </summary>
        Approved,

        /// <summary>
        /// Standard as-is stamp.
        /// </summary>
        AsIs,

        /// <summary>
        /// Stamp marking content as confidential.
        /// </summary>
        Confidential,

        /// <summary>
        /// Departmental authorization stamp.
        /// </summary>
        Departmental,

        /// <summary>
        /// Stamp indicating the document is a draft.
        /// </summary>
        Draft,

        /// <summary>
        /// Stamp indicating an experimental version.
        /// </summary>
        Experimental,

        /// <summary>
        /// Stamp indicating expired status.
        /// </summary>
        Expired,

        /// <summary>
        /// Final version stamp.
        /// </summary>
        Final,

        /// <summary>
        /// Stamp requesting comments from users.
        /// </summary>
        ForComment,

        /// <summary>
        /// Stamp indicating content is ready for public release.
        /// </summary>
        ForPublicRelease,

        /// <summary>
        /// Stamp indicating the content is not approved.
        /// </summary>
        NotApproved,

        /// <summary>
        /// Stamp marking content not for public release.
        /// </summary>
        NotForPublicRelease,

        /// <summary>
        /// Stamp indicating the item has been sold.
        /// </summary>
        Sold,

        /// <summary>
        /// Stamp indicating top secret classification.
        /// </summary>
        TopSecret,

        /// <summary>
        /// Stamp indicating completion status.
        /// </summary>
        Completed,

        /// <summary>
        /// Stamp indicating void status.
        /// </summary>
        Void,

        /// <summary>
        /// Stamp indicating information-only status.
        /// </summary>
        InformationOnly,

        /// <summary>
        /// Stamp indicating preliminary results.
        /// </summary>
        PreliminaryResults,
    }

    /// <summary>
    /// Specifies the supported InkState values.
    /// </summary>
    internal enum InkState
    {
        /// <summary>
        /// Dry is declared first, so it has value 0 and is what default(InkState) yields.
        /// Reordering the members changes their numeric values.
        /// </summary>
        Dry,
        Wet,
    }

    /// <summary>
    /// Represents the allowed values for <c>CheckBoxStyle</c>.
    /// </summary>
    internal enum CheckBoxStyle
    {
        /// <summary>
        /// Members take values 0 to 5 in declaration order, and Check, at 0, is the default for an
        /// unset CheckBoxStyle. Inserting or reordering a member shifts every later value.
        /// </summary>
        Check,
        Circle,
        Cross,
        Diamond,
        Square,
        Star,
    }

    /// <summary>
    /// Represents the border style options for annotations in the Syncfusion PDF Viewer.
    /// </summary>
    public enum BorderStyle
    {
        /// <summary>
        /// Gets a value indicating whether the border has a "Solid" style.
        /// </summary>
        Solid,

        /// <summary>
        /// Gets a value indicating whether the border has a "Cloudy" style.
        /// </summary>
        Cloudy,
    }
}
