/*
 * Holds three pest lists: finds, evidence and sightings. The constructor fills each with an empty
 * list, so readers can iterate without null checks until a list is reassigned.
 */
using System.Collections.Generic;
using TorleMex.Mobile.Model.Mobile;

namespace TorleMex.Mobile.Model.V3.Activity
{
    public class PestActivity
    {
        public PestActivity()
        { 
            PestFinds = new List<PestFind>();
            PestEvidence = new List<PestEvidence>();
            PestSightings = new List<PestSighting>();
        }

        public List<PestFind> PestFinds { get; set; }
        public List<PestEvidence> PestEvidence { get; set; }
        public List<PestSighting> PestSightings { get; set; }
    }
}
