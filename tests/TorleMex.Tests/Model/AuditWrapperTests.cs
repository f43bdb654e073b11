using System;
using System.Collections.Generic;
using TorleMex.Mobile.Model.Audit;
using Xunit;

namespace TorleMex.Tests.Model
{
    public class AuditWrapperTests
    {
        [Fact]
        public void SelectedPartnerIsTheOneWhoseIdTheAuditDetailHolds()
        {
            var first = new TorleMex.Mobile.Model.Partner.Partner { Id = Guid.NewGuid() };
            var second = new TorleMex.Mobile.Model.Partner.Partner { Id = Guid.NewGuid() };
            var wrapper = new AuditWrapper
            {
                AuditDetail = new AuditDetail(),
                Partners = new List<TorleMex.Mobile.Model.Partner.Partner> { first, second }
            };

            wrapper.SelectedPartner = second;

            Assert.Equal(second.Id, wrapper.AuditDetail.ServicePartnerId);
            Assert.Same(second, wrapper.SelectedPartner);
        }
    }
}
