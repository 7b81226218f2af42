// Stand-in for ActivateKey, the licence-key check that PhoneCleanView (Utilities/RegisterManage) and
// PhoneCleanUI (Utilities/ActivateManager) call; it hands back this library's KeyState. The key
// format is the maker's and can't be had: VerifyKey finds no key valid, whatever it is given.
namespace DllRegSvrLibrary.Model
{
    public class ActivateKey
    {
        public KeyState VerifyKey(char productName, char productId, string key)
        {
            return new KeyState { Valid = false };
        }
    }
}
