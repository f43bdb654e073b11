/*
 * Holds integer counts of catches, sightings and evidence for one pest group.
 */
namespace TorleMex.Mobile.Model.Pest
{
    public class PestGroupSummary
    {
        public string PestGroup { get; set; }
        public int CatchCount { get; set; }
        public int SightingCount { get; set; }
        public int EvidenceCount { get; set; }
    }
}
