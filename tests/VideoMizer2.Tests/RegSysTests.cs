using System;
using Ralbevel.Common;
using Xunit;

namespace VideoMizer2.Tests
{
    public class RegSysTests
    {
        [Fact]
        public void LicenceServerRefusesSoTheProgramStaysAnUnregisteredDemo()
        {
            Assert.ThrowsAny<Exception>(() => new RegSys(10, 30));
        }
    }
}
