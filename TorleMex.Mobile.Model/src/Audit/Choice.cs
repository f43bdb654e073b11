/*
 * Represents one selectable answer to an audit question, with its initial and score values.
 */
using System;

namespace TorleMex.Mobile.Model.Audit
{
    public class Choice
    {
        public Guid Id { get; set; }
        public Guid AuditQuestionId { get; set; }
        public string ChoiceValue { get; set; }
        public int InitialValue { get; set; }
        public int ScoreValue { get; set; }

        /// <summary>
        /// Equality compares only ChoiceValue, so choices with different ids but the same text
        /// count as equal; GetHashCode follows this and returns 0 for a null value.
        /// </summary>
        public override bool Equals(object obj)
        {
            var m = obj as Choice;
            if (m == null)
                return false;
            return m.ChoiceValue == ChoiceValue;
        }

        public override int GetHashCode()
        {
            if (ChoiceValue == null)
                return 0;
            return ChoiceValue.GetHashCode();
        }
    }
}
