using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    /// <summary>
    /// Battery Charger Device IO type
    /// </summary>
    [ComVisible(false)]
    public enum MeanwellIoType : byte
    {
        /// <summary>
        /// 112V
        /// </summary>
        TN_xx00_112 = 0,

        /// <summary>
        /// 124V
        /// </summary>
        TN_xx00_124 = 1,

        /// <summary>
        /// 148V
        /// </summary>
        TN_xx00_148 = 2,

        /// <summary>
        /// 212V
        /// </summary>
        TN_xx00_212 = 3,

        /// <summary>
        /// 224V
        /// </summary>
        TN_xx00_224 = 4,

        /// <summary>
        /// 248V
        /// </summary>
        TN_xx00_248 = 5
    }
}
