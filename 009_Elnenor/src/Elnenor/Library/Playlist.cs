using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// Each value is a single bit, so a channel layout is a bitwise OR of positions, e.g. FL | FR =
    /// 3 for stereo.
    /// </summary>
    public enum SpeakerPositions
    {        
        FL = 1,
    FR = 2,
    FC = 4,
    LF = 8,
    BL = 16,
    BR = 32,
    FLC = 64,
    FRC = 128,
    BC = 256,
    SL = 512,
    SR = 1024,
    TC = 2048,
    TFL = 4096,
    TFC = 8192,
    TFR =16384,
    TBL =32768,
    TBC = 65536,
    TBR = 131072,
   
    
    
    }




    /// <summary>
    /// Playout state of a playlist item.
    /// </summary>
    public enum StatusType
    {
        Active, //when Incoming
        Expired, //either live or played
        Idle, //when pointers pointeing to the end of the file
        Finished
    }



}
