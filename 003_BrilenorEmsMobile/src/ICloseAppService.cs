/*
 * Contract for closing the app; MainActivity registers its Android implementation.
 */
namespace Brilenor.Ems.Mobile
{
    public interface ICloseAppService
    {
        void CloseApp();
    }
}
