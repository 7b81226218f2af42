using System.Collections.Generic;
using DllRegSvrLibrary;
using DllRegSvrLibrary.Register;
using Xunit;

namespace Licence.Tests
{
    public class RegSvrManagerTests
    {
        [Fact]
        public void VerifyAndRegister_RefuseAKey()
        {
            List<string> log = new List<string>();
            // Verify and Register each write one log line, which makes the count 2.
            RegSvrManager manager = RegSvrManager.GetInstence(null);
            manager.Init((msg, type) => log.Add(msg));

            VerifyResult verify = manager.Verify("PC-1234-5678-9ABC", true);
            VerifyResult register = manager.Register("PC-1234-5678-9ABC", true, false);

            // The callers take "000" as accepted and an empty result as valid too: the refusal is neither.
            Assert.Equal("001", verify.Result);
            Assert.Equal("001", register.Result);
            Assert.Equal(2, log.Count);
            // The refused key is not kept as a valid registration.
            Assert.False(RegisterTools.GetInstence().CheckRegKey("PC-1234-5678-9ABC").Valid);
        }
    }
}
