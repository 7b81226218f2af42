using DllRegSvrLibrary.Model;
using PhoneCleanView.Utilities;
using PhoneCleanView.Utilities.RegisterTools;
using Xunit;

namespace PhoneCleanView.Tests
{
    /// <summary>
    /// The licence check at start and the older key check refuse: nothing stored and no key lets
    /// the program count as registered. (The paths past the licence server's answer read their
    /// messages from the WPF resources, which do not load under Mono.)
    /// </summary>
    public class RegisterTests
    {
        [Fact]
        public void StartCheckAndKeyCheck_Refuse()
        {
            Assert.False(RegisterManager.CreateInstence().Verify());

            KeyState state = RegisterManage.CheckRegKey("PC-1234-5678-9ABC");
            Assert.False(state.Valid);
        }
    }
}
