/*
 * Declares native C, Windows, JNI and ATL types as field-less structs whose explicit Size reserves
 * the native byte count, so managed code can allocate them, take their address and pass pointers
 * to native functions. With no fields, any member is read or written through pointer casts, as the
 * tests do with CComVariant.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass]
internal struct _iobuf { }

[StructLayout(LayoutKind.Sequential, Size = 276), NativeCppClass]
internal struct _OSVERSIONINFOW { }

[StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
internal struct tagVARIANT { }

[StructLayout(LayoutKind.Sequential, Size = 36), NativeCppClass]
internal struct _SYSTEM_INFO { }

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
internal struct _FILETIME { }

[StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
internal struct _TOKEN_PRIVILEGES { }

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
internal struct _LUID { }

[StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
internal struct _GUID { }

[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
internal struct IUnknown { }

/// <summary>
/// Handle and interface-pointer types here take 4 bytes, the width of a 32-bit pointer.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
internal struct HWND__ { }

[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
internal struct HCONV__ { }

[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
internal struct HSZ__ { }

[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
internal struct HDDEDATA__ { }

[StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass]
internal struct tagCONVCONTEXT { }

[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
internal struct JNIEnv_ { }

/// <summary>
/// Size 1 matches an empty C++ class, which C++ requires to occupy at least one byte.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass]
internal struct _jclass { }

namespace ATL
{
	[StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
	internal struct CComVariant { }
}
