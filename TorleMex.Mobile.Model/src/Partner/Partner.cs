/*
 * Identifies a partner by Guid, integer number and name.
 */
using System;

namespace TorleMex.Mobile.Model.Partner
{
    public class Partner
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public string Name { get; set; }
    }
}
