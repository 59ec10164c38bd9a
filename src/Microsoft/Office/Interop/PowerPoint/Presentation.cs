using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// Named by _Application.ActivePresentation; no members are used.
    /// </summary>
    [ComImport, Guid("9149349D-5A91-11CF-8700-00AA0060263B"), TypeIdentifier]
    public interface Presentation
    {
    }
}
