/*
 * Declares native entry points from Windows system libraries, COM, DDE and the C runtime for the
 * Module class, and wraps a few of them in small helpers. The process id comes from `_getpid` and
 * the memory figure from the working set in kibibytes, and both are exposed to Java through
 * methods named by the JNI convention. `atow` converts a narrow C string into a wide buffer from
 * `malloc` that the caller must free. DDE state lives in static fields: `ddeInstance` and three
 * string handles. `FreeDdeStringHandles` releases those handles against the current instance and
 * resets them to null.
 */
using Microsoft.VisualC;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using FILE = _iobuf;

[SecurityCritical]
internal partial class Module
{
	/// <summary>
	/// Atomically stores p1 at *p0 and returns the value that was there before.
	/// </summary>
	[DllImport("kernel32.dll")]
	[SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical]
	public static extern unsafe int InterlockedExchange(int* p0, int p1);

	/// <summary>
	/// Returns the identifier of the system's current ANSI code page.
	/// </summary>
	[SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical]
	[DllImport("kernel32.dll")]
	public static extern uint GetACP();

	/// <summary>
	/// Writes locale data into the caller's buffer p2, sized p3 characters, and returns the number
	/// of characters written, or zero on failure.
	/// </summary>
	[SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), DllImport("kernel32.dll"), SecurityCritical]
	public static extern unsafe int GetLocaleInfoA(uint p0, uint p1, [Out] sbyte* p2, int p3);

	[SuppressUnmanagedCodeSecurity, SecurityCritical, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), DllImport("kernel32.dll")]
	public static extern uint GetThreadLocale();

	/// <summary>
	/// The structure's size field must be set before the call, or Windows rejects it.
	/// </summary>
	[DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity, SecurityCritical]
	public static extern unsafe int GetVersionExW(_OSVERSIONINFOW* p0);

	/// <summary>
	/// Passing zero for p5 makes the call return the required output length instead of converting.
	/// </summary>
	[SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), DllImport("kernel32.dll"), SecurityCritical]
	public static extern unsafe int MultiByteToWideChar(uint p0, uint p1, [In] sbyte* p2, int p3, ushort* p4, int p5);

	/// <summary>
	/// Sets a VARIANT to the empty type; this must happen before its first use or clear.
	/// </summary>
	[SecurityCritical, DllImport("oleaut32"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern unsafe void VariantInit(tagVARIANT* p0);

	/// <summary>
	/// Releases whatever the VARIANT holds and leaves it empty.
	/// </summary>
	[DllImport("oleaut32"), SecurityCritical, SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe int VariantClear(tagVARIANT* p0);

	[DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical, SuppressUnmanagedCodeSecurity]
	public static extern unsafe void GetSystemInfo(_SYSTEM_INFO* p0);

	/// <summary>
	/// Returns a pseudo-handle for the calling process that does not need closing.
	/// </summary>
	[DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical, SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* GetCurrentProcess();

	[SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical, DllImport("msvcrt.dll")]
	public static extern int _getpid();

	/// <summary>
	/// Fills creation, exit, kernel and user times, each in 100-nanosecond FILETIME units.
	/// </summary>
	[SuppressUnmanagedCodeSecurity, SecurityCritical, DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe int GetProcessTimes(void* p0, _FILETIME* p1, _FILETIME* p2, _FILETIME* p3, _FILETIME* p4);

	/// <summary>
	/// Returns null when the process cannot be opened with the requested access.
	/// </summary>
	[DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical, SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* OpenProcess(uint p0, int p1, uint p2);

	[DllImport("kernel32.dll"), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical]
	public static extern unsafe void GetSystemTimeAsFileTime(_FILETIME* p0);

	/// <summary>
	/// Shutting down or logging off normally needs the shutdown privilege enabled first, through
	/// OpenProcessToken, LookupPrivilegeValueW and AdjustTokenPrivileges.
	/// </summary>
	[DllImport("user32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical, SuppressUnmanagedCodeSecurity]
	public static extern int ExitWindowsEx(uint p0, uint p1);

	/// <summary>
	/// Enables or disables the privileges listed in p2 on the token p0; p1 nonzero disables all of
	/// them instead.
	/// </summary>
	[DllImport("advapi32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical, SuppressUnmanagedCodeSecurity]
	public static extern unsafe int AdjustTokenPrivileges(void* p0, int p1, _TOKEN_PRIVILEGES* p2, uint p3, _TOKEN_PRIVILEGES* p4, uint* p5);

	[SuppressUnmanagedCodeSecurity, DllImport("advapi32.dll"), SecurityCritical, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe int LookupPrivilegeValueW(ushort* p0, ushort* p1, _LUID* p2);

	[DllImport("advapi32.dll"), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical]
	public static extern unsafe int OpenProcessToken(void* p0, uint p1, void** p2);

	/// <summary>
	/// Each successful CoInitializeEx on a thread must be balanced by one call here on that same
	/// thread.
	/// </summary>
	[SuppressUnmanagedCodeSecurity, SecurityCritical, DllImport("ole32"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern void CoUninitialize();

	/// <summary>
	/// p0 takes a CLSID, such as one that CLSIDFromProgID produced, and p4 receives the interface
	/// pointer.
	/// </summary>
	[SecurityCritical, DllImport("ole32"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);

	[SecurityCritical, DllImport("ole32"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int CLSIDFromProgID(ushort* p0, _GUID* p1);

	[SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical, DllImport("user32.dll")]
	public static extern unsafe int ShowWindow(HWND__* p0, int p1);

	[SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), DllImport("user32.dll"), SecurityCritical]
	public static extern unsafe HWND__* SetActiveWindow(HWND__* p0);

	[DllImport("user32.dll"), SecurityCritical, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int SetForegroundWindow(HWND__* p0);

	/// <summary>
	/// Releases blocks from the `malloc` below, including the buffer that `atow` returns.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical, SuppressUnmanagedCodeSecurity, DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern unsafe void free(void* p0);

	/// <summary>
	/// Converts with the current C locale and returns (size_t)-1, which is uint.MaxValue here, on
	/// an invalid multibyte sequence.
	/// </summary>
	[DllImport("msvcrt.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical, SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint mbstowcs(ushort* p0, [In] sbyte* p1, uint p2);

	/// <summary>
	/// Returns null when the allocation fails.
	/// </summary>
	[SecurityCritical, DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* malloc(uint p0);

	[SecurityCritical, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity, DllImport("msvcrt.dll"), CLSCompliant(false)]
	public static extern unsafe uint strlen(sbyte* p0);

	[SuppressUnmanagedCodeSecurity, SecurityCritical, DllImport("user32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe int DdeDisconnect(HCONV__* p0);

	[DllImport("user32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical, SuppressUnmanagedCodeSecurity]
	public static extern unsafe int DdeFreeStringHandle(uint p0, HSZ__* p1);

	[DllImport("user32.dll"), SecurityCritical, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int DdeFreeDataHandle(HDDEDATA__* p0);

	/// <summary>
	/// Exposes the data handle's bytes and writes their length to p1; each call must be followed by
	/// a matching DdeUnaccessData.
	/// </summary>
	[SuppressUnmanagedCodeSecurity, DllImport("user32.dll"), SecurityCritical, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe byte* DdeAccessData(HDDEDATA__* p0, uint* p1);

	/// <summary>
	/// Sends a transaction on conversation p2 for item p3, with p0/p1 as the data and length, p4 as
	/// the format, p5 as the type, p6 as the timeout and p7 receiving the result.
	/// </summary>
	[SecurityCritical, SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), DllImport("user32.dll")]
	public static extern unsafe HDDEDATA__* DdeClientTransaction(byte* p0, uint p1, HCONV__* p2, HSZ__* p3, uint p4, uint p5, uint p6, uint* p7);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical, SuppressUnmanagedCodeSecurity, DllImport("user32.dll")]
	public static extern unsafe HSZ__* DdeCreateStringHandleW(uint p0, ushort* p1, int p2);

	/// <summary>
	/// Takes the DDE instance id, not a handle.
	/// </summary>
	[SecurityCritical, DllImport("user32.dll"), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern uint DdeGetLastError(uint p0);

	/// <summary>
	/// Opens a conversation for the service and topic given as string handles; returns null on
	/// failure.
	/// </summary>
	[DllImport("user32.dll"), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical]
	public static extern unsafe HCONV__* DdeConnect(uint p0, HSZ__* p1, HSZ__* p2, tagCONVCONTEXT* p3);

	[SuppressUnmanagedCodeSecurity, SecurityCritical, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), CLSCompliant(false), DllImport("msvcrt.dll")]
	public static extern unsafe int strcmp(sbyte* p0, sbyte* p1);

	[SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), DllImport("user32.dll"), SecurityCritical]
	public static extern unsafe uint DdeGetData(HDDEDATA__* p0, byte* p1, uint p2, uint p3);

	/// <summary>
	/// The destination must already have room for both strings and the terminator.
	/// </summary>
	[SecurityCritical, DllImport("shlwapi"), SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ushort* StrCatW(ushort* p0, [In] ushort* p1);

	/// <summary>
	/// The destination must be large enough for the source and its terminator.
	/// </summary>
	[SuppressUnmanagedCodeSecurity, SecurityCritical, DllImport("shlwapi"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ushort* StrCpyW(ushort* p0, [In] ushort* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), DllImport("kernel32.dll"), SuppressUnmanagedCodeSecurity, SecurityCritical]
	public static extern void Sleep(uint p0);

	/// <summary>
	/// A return value above 31 means success.
	/// </summary>
	[SuppressUnmanagedCodeSecurity, DllImport("kernel32.dll"), SecurityCritical, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe uint WinExec(sbyte* p0, uint p1);

	/// <summary>
	/// The destination must have room for the joined string and its terminator.
	/// </summary>
	[DllImport("msvcrt.dll"), CLSCompliant(false), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical, SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* strcat(sbyte* p0, [In] sbyte* p1);

	/// <summary>
	/// Returns a new BSTR, which must later be freed with SysFreeString.
	/// </summary>
	[SuppressUnmanagedCodeSecurity, SecurityCritical, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), DllImport("oleaut32")]
	public static extern unsafe ushort* SysAllocString(ushort* p0);

	[DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity, SecurityCritical]
	public static extern unsafe int lstrlenA(sbyte* p0);

	[DllImport("msvcrt.dll"), SecurityCritical, SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), CLSCompliant(false)]
	public static extern unsafe int wcscmp(ushort* p0, ushort* p1);

	/// <summary>
	/// Returns S_FALSE when the thread is already initialized; that result still needs a balancing
	/// CoUninitialize.
	/// </summary>
	[SuppressUnmanagedCodeSecurity, SecurityCritical, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), DllImport("ole32")]
	public static extern unsafe int CoInitializeEx(void* p0, uint p1);

	/// <summary>
	/// A null stream flushes every open output stream.
	/// </summary>
	[SecurityCritical, MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity, DllImport("msvcrt.dll")]
	public static extern unsafe int fflush(FILE* p0);

	[DllImport("msvcrt.dll"), MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SecurityCritical, SuppressUnmanagedCodeSecurity]
	public static extern unsafe int ds(void* p0, uint p1, void* p2);

	/// <summary>
	/// DDE instance id that FreeDdeStringHandles passes when it releases the string handles.
	/// </summary>
	public static uint ddeInstance;

	/// <summary>
	/// DDE string handles released by FreeDdeStringHandles; null means no handle is held.
	/// </summary>
	public static unsafe HSZ__* cr, cp, ck;

	public static int ProcessID => _getpid();

	/// <summary>
	/// WorkingSet64 is in bytes and &gt;&gt; 10 converts it to KiB, e.g. 52,428,800 &gt;&gt; 10 =
	/// 51,200; the int cast holds values up to about 2 TiB.
	/// </summary>
	public static int MemoryUsed => (int)(System.Diagnostics.Process.GetCurrentProcess().WorkingSet64 >> 10);

	/// <summary>
	/// Returns the fixed value 3 and has no other effect.
	/// </summary>
	public static uint dk() => 3u;

	/// <summary>
	/// The cast assumes CComVariant has the same layout as VARIANT; the HRESULT from VariantClear
	/// is discarded.
	/// </summary>
	[SecuritySafeCritical]
	public static unsafe void ClearVariant(ATL.CComVariant* variant) => VariantClear((tagVARIANT*)variant);

	/// <summary>
	/// The name follows the JNI rule Java_package_class_method, binding to getProcessID of class
	/// sxJni in package sxPk.sxUtilsPk; env and cls are unused.
	/// </summary>
	public static unsafe int Java_sxPk_sxUtilsPk_sxJni_getProcessID(JNIEnv_* env, _jclass* cls) => ProcessID;

	/// <summary>
	/// Returns the working set in KiB, the same value MemoryUsed gives.
	/// </summary>
	public static unsafe int Java_sxPk_sxUtilsPk_sxJni_getMemoryUsed(JNIEnv_* env, _jclass* cls) => MemoryUsed;

	/// <summary>
	/// Returns a malloc'd wide copy of s that the caller must release with `free`, or null when the
	/// conversion fails.
	/// </summary>
	[SecuritySafeCritical]
	public static unsafe ushort* atow(sbyte* s)
	{
		// Adds one for the terminator, so "abc" gives a count of 4.
		uint count = strlen(s) + 1;
		// Each wide character takes two bytes, so a count of 4 allocates 8 bytes.
		ushort* wide = (ushort*)malloc(count << 1);
		// The count of 4 lets mbstowcs write the terminating zero as well; on failure the buffer
		// is freed before returning null, so nothing leaks.
		if (mbstowcs(wide, s, count) == uint.MaxValue)
		{
			free(wide);
			return null;
		}
		return wide;
	}

	/// <summary>
	/// Ignores every argument and returns null for every notification, so the client takes no
	/// action on server callbacks.
	/// </summary>
	public static unsafe HDDEDATA__* DdeCallback(uint uType, uint uFmt, HCONV__* hconv, HSZ__* hsz1, HSZ__* hsz2, HDDEDATA__* hdata, uint dwData1, uint dwData2) => null;

	/// <summary>
	/// Frees each handle against the current ddeInstance, which must still be the instance that
	/// created it; a second call finds only nulls and frees nothing.
	/// </summary>
	public static unsafe void FreeDdeStringHandles()
	{
		if (cr != null)
		{
			DdeFreeStringHandle(ddeInstance, cr);
		}
		// Clearing the field after the free stops a later call from releasing the same handle
		// twice.
		cr = null;
		if (cp != null)
		{
			DdeFreeStringHandle(ddeInstance, cp);
		}
		cp = null;
		if (ck != null)
		{
			DdeFreeStringHandle(ddeInstance, ck);
		}
		ck = null;
	}
}
