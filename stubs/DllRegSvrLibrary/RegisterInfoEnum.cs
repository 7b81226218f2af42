// Stand-in for DllRegSvrLibrary.Register.RegisterInfoEnum of the maker's licence client library (not available):
// the keys of the licence settings file.
namespace DllRegSvrLibrary.Register
{
    public enum RegisterInfoEnum
    {
        DisplayName,
        IsLifeTimeRegisterOnline,
        Licence,
        licence,
        Reg_RegCodeOne,
        Reg_RegCodeTwo,
        Web_RegCode
    }
}
