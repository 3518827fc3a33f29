/*
 * Returns the given value after waiting the delay, without blocking the calling thread.
 */
using System;
using System.Threading.Tasks;

namespace Common
{
    public class AsyncHelper
    {
        public static async Task<T> DelayResult<T>(T result, TimeSpan delay)
        {
            await Task.Delay(delay);
            return result;
        }
    }
}
