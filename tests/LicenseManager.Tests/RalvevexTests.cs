/*
 * For both RalvevexZbi and RalvevexKit, each with its own product ID, init must return 0 without
 * reporting a bad image. Asking for the info of TOKEN must then fail with a negative code that
 * GetError turns into the entitlement-not-found text.
 */
using Xunit;

namespace LicenseManager.Tests
{
    public class RalvevexTests
    {
        [Fact]
        public void CodesComeBackWithTheSecurityOffsetTakenOff()
        {
            var libraries = new (IRalvevex library, int productID)[] { (new RalvevexZbi(), 120), (new RalvevexKit(), 118) };
            foreach (var (library, productID) in libraries)
            {
                bool badImage = false;
                Assert.Equal(0, library.init(3467, productID, 7, 777, 400, ref badImage));
                Assert.False(badImage);

                uint tokenMax = 0, tokenAmount = 0;
                int tokenStatus = 0;
                int code = library.GetTokenInfo(LicenseHelper.TOKEN, ref tokenMax, ref tokenAmount, ref tokenStatus);

                Assert.True(code < 0);
                Assert.Equal("NSL entitlement not found", LicenseHelper.GetError(code));
            }
        }
    }
}
