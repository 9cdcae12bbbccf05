using ZENRITIA.ECore.Entities.Enums;

namespace ZENRITIA.ECore.Services;

public static class StarterModeService
{
    public static StarterMode GetStarterMode() => SecureLocalPrefs.Get("StarterMode", StarterMode.Standard);

    public static void SetStarterMode(StarterMode mode) => SecureLocalPrefs.Set("StarterMode", mode);
}
