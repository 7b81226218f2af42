using System.ServiceModel;
using PhoneCleanView.verifyonline;
using VerifyOnlineService;
using Xunit;

namespace Licence.Tests
{
    public class VerifyOnlineTests
    {
        [Fact]
        public void LicenceCalls_AreRefusedByTheLocalService()
        {
            // The port is fixed. The test fails if another process holds it.
            string address = "http://localhost:18790/verifyonline/";
            using (RefusingLicenceService service = new RefusingLicenceService(address))
            {
                service.Start();
                calrivio_validationPortClient client = new calrivio_validationPortClient(new BasicHttpBinding(), new EndpointAddress(address));

                // Both calls answer "001", which is neither the "000" accepted answer nor empty.
                Assert.Equal("001", client.Activate_lience("{\"licence\":\"PC-1234-5678-9ABC\"}"));
                Assert.Equal("001", client.validation_licence("PC-1234-5678-9ABC", "CPU-1234"));
            }
        }
    }
}
