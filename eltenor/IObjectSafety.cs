/*
 * Declares a COM interface by its interface ID so managed code can implement or call it. One
 * method reports supported and enabled option flags for an interface ID through ref arguments; the
 * other sets flags under a mask.
 */
using System;
using System.Runtime.InteropServices;

namespace eltenor
{
		[
   System.Runtime.InteropServices.Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064"),ComImport,
   System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
   ]
    public interface IObjectSafety
	{
    

		/// <summary>
		/// PreserveSig returns the raw HRESULT as the int result instead of turning failures into
		/// exceptions.
		/// </summary>
		[PreserveSig()]
		int GetInterfaceSafetyOptions(ref Guid riid, [MarshalAs(UnmanagedType.U4)]ref int pdwSupportedOptions, [MarshalAs(UnmanagedType.U4)]ref int pdwEnabledOptions);

		[PreserveSig()]
		int SetInterfaceSafetyOptions(ref Guid riid, [MarshalAs(UnmanagedType.U4)]int dwOptionSetMask, [MarshalAs(UnmanagedType.U4)]int dwEnabledOptions);

	}
}
