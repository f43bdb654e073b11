/*
 * An audit type with name, description and active flag; UserDetail lists these.
 */
using System;

namespace TorleMex.Mobile.Model.V3.Mobile
{
	public class AuditType
	{
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
	}
}
