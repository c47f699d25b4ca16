/*
 * Carries a stream's current time and total time, each set once through the constructor.
 */
using TeltaVo.Model;


namespace TeltaVo.Controller
{
    public class StreamPositionChanged
    {
        public int CurTime { get; private set; }

        public int TotalTime { get; private set; }


        public StreamPositionChanged(int curTime, int totalTime)
        {
            CurTime = curTime;
            TotalTime = totalTime;
        }
    }
}
