using LanviTro.Auth.Client.Web.Code.Security.Auth4;
using Xunit;

namespace LanviTro.Auth.Tests
{
    public class SignInTests
    {
        [Fact]
        public void ValidateUser_AcceptsOnlyTheRightPassword()
        {
            TestSetup.UseTestData();
            var provider = new Auth4MembershipProvider();

            Assert.True(provider.ValidateUser("alice", "alice-pw"));
            Assert.False(provider.ValidateUser("alice", "bob-pw"));
            Assert.False(provider.ValidateUser("alice", ""));
            Assert.False(provider.ValidateUser("nobody", "alice-pw"));
        }
    }
}
