/*
 * Holds a question's answer as a raw string plus typed slots; nothing here converts RawValue into
 * the typed values.
 */
using System;

namespace TorleMex.Mobile.Model.Audit
{
    public class Answer
    {
        string _raw;
        public bool BoolValue { get; set; }
        public decimal NumericValue { get; set; }
        public string StringValue { get; set; }
        public DateTime DateValue { get; set; }

        public string RawValue {
            get { return _raw; }
            set { _raw = value; }
        }
    }
}
