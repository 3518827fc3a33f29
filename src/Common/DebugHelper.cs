/*
 * Builds a text form of the current call stack, one line per frame.
 */
using System.Diagnostics;

namespace Common
{
    public class DebugHelper
    {
        public static string GetStackTrace()
        {
            string sStackTrace = string.Empty;
            // true asks for file and line information; without symbols the file name is empty and
            // the line is 0.
            StackTrace st = new StackTrace(true);
            sStackTrace += "\r\n";
            StackFrame[] frames = st.GetFrames();
            for (int i = 0; i < frames.Length; i++) //循环开始                
            {
                // Each line reads 'file(Namespace.Type.Method:line)' and ends in CRLF; the first
                // frame is GetStackTrace itself.
                sStackTrace = sStackTrace + frames[i].GetFileName() + "(" +
                              frames[i].GetMethod().DeclaringType.FullName + "." + frames[i].GetMethod().Name + ":" +
                              frames[i].GetFileLineNumber() + ")" + "\r\n";
            } //循环结束   
            return sStackTrace;
        }
    }
}
