using System.Reflection;
using PhoneCleanUI.Utilities;
using Xunit;

namespace PhoneCleanUI.Tests
{
    /// <summary>
    /// The edition gate (ConfigDataManage.FunctionExecuteVerfiy) with no registration: each edition
    /// refuses what it forbids. The start (OnStartupInitData) first runs the registration check,
    /// which reads the window manager (WPF, not loaded under Mono), so the test starts at the
    /// edition's configuration that OnStartupInitData then builds.
    /// </summary>
    public class EditionTests
    {
        private static ConfigDataManage Edition(UseLevelType level)
        {
            ConfigDataManage config = new ConfigDataManage();
            typeof(ConfigDataManage).GetMethod("CreateSoftwareConfig", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(config, new object[] { level });
            return config;
        }

        [Fact]
        public void FreeCleansQuicklyOnlyAndDemoScansOnly()
        {
            Assert.False(ActivateManager.CreateInstence().IsActivate);

            ConfigDataManage free = Edition(UseLevelType.Free);
            Assert.True(free.FunctionExecuteVerfiy(FunctionType.Quick, VerifyType.Clean));
            Assert.True(free.FunctionExecuteVerfiy(FunctionType.Deep, VerifyType.Scan));
            Assert.False(free.FunctionExecuteVerfiy(FunctionType.Deep, VerifyType.Clean));
            Assert.False(free.FunctionExecuteVerfiy(FunctionType.Restore, VerifyType.Restore));
            Assert.True(free.FindAttachedLimit(FunctionType.Toolbox, "PhotoCleanEvent"));

            ConfigDataManage demo = Edition(UseLevelType.Demo);
            Assert.True(demo.FunctionExecuteVerfiy(FunctionType.Quick, VerifyType.Scan));
            Assert.False(demo.FunctionExecuteVerfiy(FunctionType.Quick, VerifyType.Clean));
            Assert.False(demo.FunctionExecuteVerfiy(FunctionType.Toolbox, VerifyType.Clean));
        }
    }
}
