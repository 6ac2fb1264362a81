/*
 * Exercises sign-in through StandIn: a denied code and an account with no game profile must each
 * throw with a set message, and EnsureAccessToken must reuse its cached token and return null when
 * a refresh is refused.
 */
using System;
using Xunit;

namespace CaldeVan.Tests
{
    public class SignInTests
    {
        [Fact]
        public void ADeniedCodeEndsInTheServiceDescription()
        {
            var ex = Assert.Throws<Exception>(() => StandIn.SignIn("Dana", "deny"));
            Assert.Equal("The user has declined to sign in.", ex.Message);
        }

        [Fact]
        public void AnAccountWithoutAGameProfileEndsInTheProfileMessage()
        {
            // An empty name leads to the profile failure; only the prefix is checked, so any
            // detail appended after it is not pinned.
            var ex = Assert.Throws<Exception>(() => StandIn.SignIn(""));
            Assert.StartsWith("获取档案失败(账号可能没有购买 Minecraft)", ex.Message);
        }

        [Fact]
        public void EnsureAccessTokenReusesTheCachedTokenAndGivesNullForARefusedRefresh()
        {
            MsaAuth.MsaAccount msa = StandIn.SignIn("Mia");
            var acc = new Account { Name = "Mia", Uuid = msa.Uuid, Refresh = msa.RefreshToken };
            MsaAuth.MsaAccount first = MsaAuth.EnsureAccessToken(acc);
            // A second refresh would get a new token from the stand-in; the cache gives the same one.
            Assert.Equal(first.AccessToken, MsaAuth.EnsureAccessToken(acc).AccessToken);
            // An account whose refresh token is refused yields null rather than an exception.
            Assert.Null(MsaAuth.EnsureAccessToken(new Account { Name = "Nobody", Refresh = "not-a-token" }));
        }
    }
}
