using System.Collections.Generic;
using TorleMex.Mobile.Shared.Data.Server;
using Xunit;

namespace TorleMex.Tests.Shared
{
    /// <summary>
    /// The rule of BuildGetUri that ServerCallsTests leaves out: only path segments followed by '/' are keys,
    /// and no values leave the template as it is.
    /// </summary>
    public class UriBuildingTests
    {
        [Fact]
        public void BuildGetUri_OnlyReplacesKeysFollowedByASlash_AndKeepsTheTemplateWithoutValues()
        {
            var calls = new ServerCalls(null, null, null);
            var values = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("facilityId", "f1"),
                new KeyValuePair<string, string>("historyId", "h1")
            };

            Assert.Equal("http://host/api/f1/MapHistory/historyId?q=1", calls.BuildGetUri("http://host/api/facilityId/MapHistory/historyId?q=1", values).ToString());
            Assert.Equal("http://host/api/facilityId/x", calls.BuildGetUri("http://host/api/facilityId/x", null).ToString());
        }
    }
}
