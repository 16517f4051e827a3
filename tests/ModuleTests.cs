/*
 * Exercises the module's exported functions from managed code: both JNI entry points called with
 * null environment and class, atow widening and rejecting bytes, ClearVariant on a raw
 * CComVariant, and FreeDdeStringHandles on the shared cr, cp and ck fields.
 */
using System;
using System.Diagnostics;
using System.Text;
using Xunit;

public unsafe class ModuleTests
{
	[Fact]
	public void GetProcessIdReturnsThisProcessId()
	{
		Assert.Equal(Process.GetCurrentProcess().Id, Module.Java_sxPk_sxUtilsPk_sxJni_getProcessID(null, null));
	}

	[Fact]
	public void GetMemoryUsedGrowsWithTouchedMemory()
	{
		int before = Module.Java_sxPk_sxUtilsPk_sxJni_getMemoryUsed(null, null);
		// 64 << 20 bytes is 64 MiB; writing one byte per 4 KB page touches every page, and the
		// test then demands at least 32 << 10 = 32768 KB more, half of it.
		byte[] block = new byte[64 << 20];
		for (int i = 0; i < block.Length; i += 4096)
			block[i] = 1;
		int after = Module.Java_sxPk_sxUtilsPk_sxJni_getMemoryUsed(null, null);
		// Keeps the array reachable until after the second reading.
		GC.KeepAlive(block);
		Assert.True(before > 0);
		Assert.True(after - before >= 32 << 10, $"{before} KB, then {after} KB");
	}

	private static string Widen(byte[] text)
	{
		fixed (byte* s = text)
		{
			ushort* wide = Module.atow((sbyte*)s);
			if (wide == null)
				return null;
			string result = new string((char*)wide);
			Module.free(wide);
			return result;
		}
	}

	[Fact]
	public void AtowWidensUtf8AndRejectsInvalidBytes()
	{
		Assert.Equal("hello", Widen(Encoding.UTF8.GetBytes("hello\0")));
		Assert.Equal("héllo €😀", Widen(Encoding.UTF8.GetBytes("héllo €😀\0")));
		Assert.Null(Widen(new byte[] { (byte)'a', 0xFF, 0 }));
	}

	[Fact]
	public void ClearVariantEmptiesTheVariant()
	{
		ATL.CComVariant v;
		*(ushort*)&v = 3; // VT_I4
		Module.ClearVariant(&v);
		Assert.Equal(0, *(ushort*)&v); // VT_EMPTY
	}

	[Fact]
	public void FreeDdeStringHandlesFreesAndNullsEachHandle()
	{
		fixed (char* name = "sxJni")
		{
			Module.cr = Module.DdeCreateStringHandleW(Module.ddeInstance, (ushort*)name, 1200);
			Module.cp = Module.DdeCreateStringHandleW(Module.ddeInstance, (ushort*)name, 1200);
			Module.ck = Module.DdeCreateStringHandleW(Module.ddeInstance, (ushort*)name, 1200);
		}
		Assert.True(Module.cr != null && Module.cp != null && Module.ck != null);
		Module.FreeDdeStringHandles();
		Assert.True(Module.cr == null && Module.cp == null && Module.ck == null);
		Module.FreeDdeStringHandles();
		Assert.True(Module.cr == null && Module.cp == null && Module.ck == null);
	}
}
