// Stand-in for ToolsHelper.RegisterInfo.RegisterClass of the maker's ToolsHelper library (not
// available): registration by licence code. Like every licence stand-in it refuses: no code is
// accepted and nothing is written.
namespace ToolsHelper.RegisterInfo
{
    public class RegisterClass
    {
        private static RegisterClass _instence;

        public static RegisterClass getInstence()
        {
            if (_instence == null)
                _instence = new RegisterClass();
            return _instence;
        }

        public bool WriteRegisterByLicence(string licence)
        {
            SysLog.LogMessager.WriteInfo("Register by licence refused.");
            return false;
        }
    }
}
