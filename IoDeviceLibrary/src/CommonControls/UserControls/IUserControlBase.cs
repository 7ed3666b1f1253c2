/*
 * Base control contract with only Disable and Enable, extended by the other control contracts.
 */
namespace CommonControls.UserControls
{
    public interface IUserControlBase
    {
          void Disable();
        void Enable();
    }
}
