/*
 * Local type-equivalent copy of PowerPoint's application interface, exposing only the active
 * presentation, the application name and the window caption.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// DefaultMember names Name, which also carries DispId 0, the dispatch default, so late-bound
    /// use of the object as a value reads Name.
    /// </summary>
    [ComImport, DefaultMember("Name"), Guid("91493442-5A91-11CF-8700-00AA0060263B"), TypeIdentifier]
    public interface _Application
    {
        [DispId(2005)]
        Presentation ActivePresentation{[DispId(2005), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]get;}

        [DispId(0)]
        string Name{[DispId(0), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]get;}

        /// <summary>
        /// Caption is the only member here with a setter, taking a BSTR string.
        /// </summary>
        [DispId(2009)]
        string Caption{[DispId(2009), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]get;[DispId(2009), MethodImpl(MethodImplOptions.InternalCall)][param: In][param: MarshalAs(UnmanagedType.BStr)]set;}
    }
}
