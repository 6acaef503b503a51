/*
 * Camera shake phases: fading in, fading out, sustained, or inactive.
 */
namespace EZCameraShake
{
    public enum CameraShakeState
    {
        FadingIn = 0,
        FadingOut = 1,
        Sustained = 2,
        Inactive = 3,
    }
}
