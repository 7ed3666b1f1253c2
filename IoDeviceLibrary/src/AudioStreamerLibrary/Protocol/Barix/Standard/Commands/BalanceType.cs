/*
 * Three balance positions, Left through Right, valued 0 to 2 in order.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    public enum BalanceType
    {
        Left,
        Middle,
        Right
    }
}
