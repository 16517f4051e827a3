using System;

// Does the JVM's part: calls the two JNI entry points of sxPk.sxUtilsPk.sxJni and prints what they return.
internal static class Program
{
	private static unsafe void Main()
	{
		// No JVM runs here, so the JNIEnv and class arguments are null.
		Console.WriteLine("getProcessID: " + Module.Java_sxPk_sxUtilsPk_sxJni_getProcessID(null, null));
		Console.WriteLine("getMemoryUsed: " + Module.Java_sxPk_sxUtilsPk_sxJni_getMemoryUsed(null, null) + " KB");
	}
}
