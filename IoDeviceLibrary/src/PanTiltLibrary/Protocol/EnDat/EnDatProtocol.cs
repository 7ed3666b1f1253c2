/*
 * Declares an internal EnDat protocol class with only an empty constructor.
 */
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.EnDat
{   
    internal class EnDatProtocol
    {
        public EnDatProtocol()
        {
        }
    }
}
