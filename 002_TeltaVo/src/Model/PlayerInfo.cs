/*
 * Holds a player process id in a public field set by the constructor.
 */
namespace TeltaVo.Model
{
    public class PlayerInfo
    {
        public int PlayerProcessId;
        public PlayerInfo(int playerProcessID)
        {
            this.PlayerProcessId = playerProcessID;
        }
    }
}
