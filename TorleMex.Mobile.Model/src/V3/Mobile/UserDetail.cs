/*
 * Describes an app user: type, optional relation id, email and password, names, active state, and
 * whether and when app rights were accepted. It also lists the user's roles and audit types; Role
 * is a bare id and name pair.
 */
using System;
using System.Collections.Generic;

namespace TorleMex.Mobile.Model.V3.Mobile
{
    public class UserDetail
    {
        public List<AuditType> AuditTypes { get; set; }

	    public Guid Id { get; set; }
        public string UserType { get; set; }
        public Guid? RelationId { get; set; }
        public string Email { get; set; }
		public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsActive { get; set; }
	    public bool AppRightsAccepted { get; set; }
	    public DateTime? AppRightsAcceptedOn { get; set; }
	    public List<Role> Roles { get; set; }
    }

    public class Role
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
