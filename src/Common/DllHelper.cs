/*
 * Loads an assembly together with its debug symbols, either from a DLL and PDB file pair on disk
 * or from two byte arrays already in memory.
 */
using System.IO;
using System.Reflection;
using System;



namespace Common
{
    class DllHelper
    {
        public static Assembly GetAssembly(string kDllPath, string kPDBPath)
        {
	        try
	        {
				byte[] dllBytes = File.ReadAllBytes(kDllPath);
				byte[] pdbBytes = File.ReadAllBytes(kPDBPath);
				// Any failure, such as a missing file or an invalid image, is rethrown wrapped,
				// with the original as the inner exception.
				Assembly assembly = Assembly.Load(dllBytes, pdbBytes);
				return assembly;
	        }
	        catch (Exception e)
	        {
		        throw new Exception("load server config fail", e);
	        }
        }
        
        public static Assembly GetAssembly(byte[] kDllBytes, byte[] kPdbBytes)
        {
	        // Empty input logs and returns null rather than throwing, so callers must check for
	        // null; a null array throws here, since Length is read outside the try.
	        if (kDllBytes.Length == 0)
	        {
		        LoggerLib.Error("Logic Error!");
		        return null;
	        }

	        if (kPdbBytes.Length == 0)
	        {
		        LoggerLib.Error("Logic Error!");
		        return null;
	        }
	        
	        try
	        {
		        Assembly assembly = Assembly.Load(kDllBytes, kPdbBytes);
		        return assembly;
	        }
	        catch (Exception e)
	        {
		        throw new Exception("load server config fail", e);
	        }
        }
        public static System.Type []GetMonoTypes()
        {
	        return null;
        }
    }
}
