/*
 * When the configured Minecraft version equals InstallerInfos.MofojangVersion and the current
 * directory path contains a character in the Ѐ–ӿ range, this moves the directory setting to a
 * launcher-named folder under common application data and shows a localized notice.
 */
using NLog;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ZENRITIA.ECore.Entities;
using ZENRITIA.ECore.Entities.Settings;
using ZENRITIA.ECore.Services;

namespace ZENRITIA.ECore.Installers.Helpers;

/// <summary>
/// 俄罗斯目錄服務
/// </summary>
internal static class RussiaDirNameService {
    private static Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// 服務錯誤修正
    /// </summary>
    internal static async Task ShowInstallDirNoticeAsync(InstallerSettings installerSettings) {
        // Any exception, whether from creating the folder or saving the setting, is logged and
        // swallowed, so callers never see it.
        try {
            // 确认 Minecraft 版本
            if (installerSettings.Server.VMinecraft == InstallerInfos.MofojangVersion && IsRussianPassword(DirectoryService.GetDirPath())) {
                // 建立新資料夾儲存位置並更新設定值

                var targetPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Core.LauncherOptions.Name);

                Directory.CreateDirectory(targetPath);

                await DirectoryService.SetDirPath(targetPath);

                ElectronSharp.API.Electron.Notification.Show(new(LangService.GetString("notice.mc.diradjusted.title"), LangService.GetString("notice.mc.diradjusted")));
            }
        } catch (Exception ex) {
            logger.Error(ex);
        }
    }

    /// <summary>
    /// True if at least one character falls in the Cyrillic block; an all-ASCII path never matches.
    /// </summary>
    private static bool IsRussianPassword(string str) => Regex.IsMatch(str, @"[Ѐ-ӿ]");
}
