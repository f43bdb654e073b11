/*
 * Holds one comment on a condition: the condition's Guid, when the comment was added, its text and
 * the Guid of its creator.
 */
using System;

namespace TorleMex.Mobile.Model.Mobile
{
    public class ConditionComment
    {
        public Guid Id { get; set; }
        public Guid ConditionId { get; set; }
        public DateTime AddedDate { get; set; }
        public string Comment { get; set; }
        public Guid CreatedBy { get; set; }
    }
}
