/*
 * Contract for forcing or freeing screen orientation, looked up through DependencyService.
 */
namespace Brilenor.Ems.Mobile
{
    public interface IOrientationHandler
    {
        void ForceLandscape();
        void ForcePortrait();
        void ForcePortraitReverse();
        void AutoOrientation();
    }
}
