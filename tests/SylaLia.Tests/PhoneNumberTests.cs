/*
 * Checks the phone plugin's number utility, built with "UA" as its country list: country lookup,
 * masking of full and partial numbers, the default country for unknown or empty input, and
 * validity by a country's full mask or, without one, by digit count.
 */
using SylaLia.Plugin.PhoneNumber;
using Xunit;

namespace SylaLia.Tests
{
    public class PhoneNumberTests
    {
        private readonly PhoneNumberUtil util = new PhoneNumberUtil(new[] { "UA" });

        [Fact]
        public void KnownNumberIsMaskedWithItsCountry()
        {
            Assert.Equal("UA", util.GetCountry("+38 050 123 45 67").Code);
            Assert.Equal("+380 (50) 123-45-67", util.GetMaskedNumber("380501234567"));
            // A partly typed number stops before the first unfilled place.
            Assert.Equal("+380 (50) 12", util.GetMaskedNumber("3805012"));
        }

        [Fact]
        public void SharedDialCodeIsResolvedByPrefix()
        {
            // Both numbers begin with the shared 7, so only the digits after it tell "77…" (KZ)
            // from "79…" (RU).
            Assert.Equal("KZ", util.GetCountry("77011234567").Code);
            Assert.Equal("RU", util.GetCountry("79161234567").Code);
        }

        [Fact]
        public void UnknownOrEmptyNumberFallsBackToDefault()
        {
            Assert.True(util.GetCountry("999").IsDefault);
            Assert.True(util.GetCountry("").IsDefault);
            // Input made only of signs and spaces has no digits, so no clear number comes back.
            Assert.Null(util.GetClearNumber("+ - ()"));
        }

        [Fact]
        public void ValidityFollowsTheMaskOrSevenDigits()
        {
            var ua = util.GetCountry("380");
            Assert.True(util.NumberIsValid("380501234567", ua.PhoneToMask("380501234567"), ua.FullMask));
            // Eight digits of the Ukrainian number leave the full mask unfilled, so it is not
            // valid.
            Assert.False(util.NumberIsValid("38050123", ua.PhoneToMask("38050123"), ua.FullMask));
            // Without a mask, seven digits pass and six fail.
            Assert.True(util.NumberIsValid("1234567"));
            Assert.False(util.NumberIsValid("123456"));
        }
    }
}
