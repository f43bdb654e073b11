/*
 * Calls an asynchronous delegate up to count times and stops early once a success test passes. Run
 * lets exceptions from the action propagate and returns the last result. Both ReRunOnException
 * overloads catch the exception on each attempt, store its message in a Returned<T> and try again;
 * the second overload passes the same data argument on every call. When count is zero or negative,
 * nothing runs: Run returns default(T), and ReRunOnException returns a Returned with a null error.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.ViewModels;

namespace TorleMex.Mobile.Shared
{
    public static class RetryRunner
    {
        /// <summary>
        /// For example, with count 3 and a tester that never passes, action runs three times and
        /// the third result is returned.
        /// </summary>
        public static async Task<T> Run<T>(int count, Runner<T> action, Tester<T> successTester)
        {
            var ret = default(T);
            var v = count;

            while (v > 0)
            {
                ret = await action();
                if (successTester(ret)) break;
                v--;
            }
            return ret;
        }

        public static async Task<Returned<T>> ReRunOnException<T>(int count, Runner<T> action, VariedTester<T> successTester)
        {
            var result = new Returned<T>();
            var v = count;

            while (v>0)
            {
                try
                {
                    result.ReturnedValue = await action();
                    // The error is cleared after a call that does not throw, so a message from an
                    // earlier attempt does not stay attached to a later value.
                    result.Error = null;
                    if (successTester(result)) break;
                }
                catch (Exception e)
                {
                    // When an attempt throws, the tester is skipped, and ReturnedValue keeps the
                    // value from the last attempt that did not throw, or its default.
                    result.Error = e.Message;

                    if (e.InnerException != null) result.Error += "\r\n" + e.InnerException.Message;
                }
                v--;
            }
            return result;
        }

        public static async Task<Returned<T>> ReRunOnException<T,D>(int count,  DataRunner<T,D> action, VariedTester<T> successTester, D data)
        {
            var result = new Returned<T>();
            var v = count;

            while (v>0)
            {
                try
                {
                    result.ReturnedValue = await action(data);
                    result.Error = null;
                    if (successTester(result)) break;
                }
                catch (Exception e)
                {
                    result.Error = e.Message;

                    if (e.InnerException != null) result.Error += "\r\n" + e.InnerException.Message;
                }
                v--;
            }
            return result;
        }
    }
}
