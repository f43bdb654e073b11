/*
 * Pairs an operation's result value with an optional error message; RetryRunner.ReRunOnException
 * fills in both fields.
 */
namespace TorleMex.Mobile.Shared
{
    public class Returned<T>
    {
        public Returned() { }
        public Returned(T val)
        {
            ReturnedValue = val;
        }

        public Returned(T val, string error)
        {
            this.ReturnedValue = val;
            this.Error = error;
        }
        public T ReturnedValue { get; set; }
        public string Error { get; set; }
    }
}
