/*
 * Checks that storage items keep their payload as JSON text in Data: SerializeData writes it,
 * DeserializeData reads it back into the type asked for, and an item without Data gives the
 * default of that type.
 */
using System;
using System.Collections.Generic;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using Xunit;

namespace TorleMex.Tests.Shared
{
    public class StorageItemTests
    {
        [Fact]
        public void SerializeData_KeepsTheDataAsJsonThatDeserializesBack()
        {
            var id = Guid.NewGuid();
            var item = new FavoriteStorageItem { Key = "user@example.com" };

            item.SerializeData(new List<Location> { new Location { Id = id, Name = "Plant 7" } });

            // The name appears quoted in the stored text, which shows the payload is kept as JSON.
            Assert.Contains("\"Plant 7\"", item.Data);
            var locations = item.DeserializeData<List<Location>>();
            Assert.Equal(id, Assert.Single(locations).Id);
        }

        [Fact]
        public void ADraftAuditWithNoPartnerChosen_ReadsBack()
        {
            var item = new AuditWrapperItemLocal { Key = "f" };
            item.SerializeData(new List<TorleMex.Mobile.Model.Audit.AuditWrapper>
            {
                new TorleMex.Mobile.Model.Audit.AuditWrapper
                {
                    AuditDetail = new TorleMex.Mobile.Model.Audit.AuditDetail { ServicePartnerId = Guid.NewGuid() },
                    Partners = new List<TorleMex.Mobile.Model.Partner.Partner> { new TorleMex.Mobile.Model.Partner.Partner { Id = Guid.NewGuid() } }
                }
            });

            var audit = Assert.Single(item.DeserializeData<List<TorleMex.Mobile.Model.Audit.AuditWrapper>>());
            // The detail's partner id is a different new Guid from the only partner's id, so after
            // reading back no partner is selected and nothing throws.
            Assert.Null(audit.SelectedPartner);
        }

        [Fact]
        public void DeserializeData_WithoutData_GivesDefault()
        {
            // A new item has no Data, so a reference type such as this list comes back null.
            Assert.Null(new SiteConditionItem().DeserializeData<List<Location>>());
        }
    }
}
