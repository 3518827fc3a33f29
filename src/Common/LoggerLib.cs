/*
 * Writes formatted messages to the Unity console at several levels. Each level has two overloads,
 * and both prefix the text with the caller's file name, member name and line; the compiler fills
 * these in through the Caller attributes when the call leaves them out. The overload taking kObj
 * also puts the namespace of kObj's runtime type first. Performace, Info and Debug go to
 * Debug.Log, Core and Warn to Debug.LogWarning, Error to Debug.LogError and Fatal to
 * Debug.LogAssertion; Performace, Core and Debug also add a level word in front.
 */
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Common
{
    public static class LoggerLib
    {
        
        /// <summary>
        /// kObj must not be null: its GetType call throws before anything is logged.
        /// </summary>
        public static void Performace(object kObj, string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            UnityEngine.Debug.Log("Performace:" + $"[{kObj.GetType().Namespace}.{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}");
        }
        
        public static void Performace(string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            // Without kObj the namespace part is dropped, so the same call logs
            // 'Performace:[Loader.Run:12] - done'.
            UnityEngine.Debug.Log("Performace:" + $"[{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}");
        }
        
        public static void Core(object kObj, string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            // Core shares the warning level with Warn and differs only by its 'Core:' prefix.
            UnityEngine.Debug.LogWarning("Core:" + $"[{kObj.GetType().Namespace}.{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}");
        }
        
        public static void Core(string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            UnityEngine.Debug.LogWarning("Core:" + $"[{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}");
        }
        
        public static void Info(object kObj, string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            UnityEngine.Debug.Log($"[{kObj.GetType().Namespace}.{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}");
        }
        
        public static void Info(string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            // CallerFilePath gives the full source path, and GetFileNameWithoutExtension cuts it
            // down to a bare name such as 'Loader'.
            UnityEngine.Debug.Log($"[{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}");
        }
        
        public static void Warn(object kObj, string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            UnityEngine.Debug.LogWarning($"[{kObj.GetType().Namespace}.{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}");
        }
        
        public static void Warn(string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            UnityEngine.Debug.LogWarning($"[{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}");
        }
        
        public static void Debug(object kObj, string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            string sMsg = $"Debug:[{kObj.GetType().Namespace}.{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}";
            // UnityEngine.Debug is written out in full because inside this class the plain name
            // Debug resolves to these Debug methods.
            UnityEngine.Debug.Log(sMsg);
        }
        
        public static void Debug(string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            // This overload writes 'Debug[' with no colon, while the kObj overload writes
            // 'Debug:['.
            string sMsg = $"Debug[{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}";
            UnityEngine.Debug.Log(sMsg);
        }
        
        public static void Error(object kObj, string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            string sMsg = $"[{kObj.GetType().Namespace}.{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}";
            UnityEngine.Debug.LogError(sMsg);
        }
        
        public static void Error(string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            string sMsg = $"[{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}";
            UnityEngine.Debug.LogError(sMsg);
        }
        
        public static void Fatal(object kObj, string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            string sMsg = $"[{kObj.GetType().Namespace}.{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}";
            // Fatal only logs at assertion level; nothing here stops the caller after logging.
            UnityEngine.Debug.LogAssertion(sMsg);
        }
        
        public static void Fatal(string kMsg, [CallerLineNumber] int ilineNumber = 0, [CallerFilePath] string kCaller = "", [CallerMemberName] string kMemberName = "")
        {
            string sMsg = $"[{Path.GetFileNameWithoutExtension(kCaller)}.{kMemberName}:{ilineNumber}] - {kMsg}";
            UnityEngine.Debug.LogAssertion(sMsg);
        }
        
        
    }
}
