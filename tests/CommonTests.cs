/*
 * Checks two shared helpers from DraneTor.Common. RedisCommon's depth store must return exactly
 * what was stored, and nothing for a fresh key. The string-to-number conversions must read
 * dot-decimal and exponent text whatever the current culture is.
 */
using System;
using System.Globalization;
using DraneTor.Common;
using Xunit;

namespace Tests
{
    public class CommonTests
    {
        [Fact]
        public void RedisCommonGivesBackWhatWasSetAndEmptyForAKeyNeverSet()
        {
            // A new GUID in the key keeps runs from reading each other's values.
            var key = "tests_depth_" + Guid.NewGuid();
            RedisCommon.SetDepth(key, "{\"bids\":[]}");
            Assert.Equal("{\"bids\":[]}", RedisCommon.GetDepth(key));
            Assert.Equal("", RedisCommon.GetDepth("tests_never_set_" + Guid.NewGuid()));
        }

        [Fact]
        public void ToDecimalReadsPlainAndExponentText()
        {
            Assert.Equal(12.25m, "12.25".ToDecimal());
            // Exponent text: 1.5 × 10⁻³ = 0.0015.
            Assert.Equal(0.0015m, "1.5E-3".ToDecimal());
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // A comma-decimal culture still reads the exchanges' dot, and what it formats itself.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal((12.25m, 12.25d), ("12.25".ToDecimal(), "12.25".ToDouble()));
                // Under de-DE, 12.25 formats with a comma decimal, and that text must also convert
                // back to 12.25.
                Assert.Equal((12.25m, 12.25d), (12.25m.ToString().ToDecimal(), 12.25d.ToString().ToDouble()));
            }
            finally
            {
                // Restoring the culture in finally keeps a failed assertion from leaving de-DE on
                // the thread for later tests.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
