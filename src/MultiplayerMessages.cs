/*
 * Data objects that the multiplayer manager builds from server lines for LOGIN_SUCCESS and
 * STATUS_CHANGED.
 */
namespace proto.msg_system
{
    public class LoginResponse
    {
        public string accessCode;
    }

    public enum MachineStatusCode
    {
        MATCHING_SUC
    }

    public class MachineStatus
    {
        public MachineStatusCode status;
    }
}
