/*
 * Checks Config's per-department lookup, where an entry for a department beats the default, and
 * CallWord's positional placeholder filling.
 */
using NORTATRO.HWG.Server.Common;
using Xunit;

namespace NORTATRO.HWG.Server.CallInterface.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void DepartmentEntryOverridesTheDefault_OtherDepartmentsFallBackToIt()
        {
            Assert.Equal(0, Config.IsRoomCall("D2"));
            Assert.Equal(1, Config.IsRoomCall("D1"));
            // An empty department id falls back to the default.
            Assert.Equal(1, Config.IsRoomCall(""));
        }

        [Fact]
        public void CallWord_FillsThePlaceholdersInOrder()
        {
            Assert.Equal("p r d q t", Config.CallWord("{0} {1} {2} {3} {4}", "p", "r", "d", "q", "t"));
        }
    }
}
