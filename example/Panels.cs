// Panels that both scenes open.
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public static class Panels
{
    public static GameObject Settings()
    {
        // Builds the settings prefab with CommonUpgradePanelAnimState and ClosePanel, the same
        // pair as History, and hooks each control to SettingsPanelController by method name.
        var panel = Engine.Prefab(Build.Ui("SettingsPanel", null, 640, 360, 600, 400));
        panel.Animate(Build.Panel("CommonUpgradePanelAnimState", "ClosePanel"));
        var controller = panel.Add<SettingsPanelController>();
        Build.Localized("SettingsTitle", panel.transform, "Settings");
        Build.Localized("FxLabel", panel.transform, "FxVolume");
        controller.FxSlider = Build.Ui("FxSlider", panel.transform).Add<Slider>();
        controller.FxSlider.onValueChanged.AddPersistentListener(controller, "SaveFX");
        Build.Localized("MusicLabel", panel.transform, "MusicVolume");
        controller.MusicSlider = Build.Ui("MusicSlider", panel.transform).Add<Slider>();
        controller.MusicSlider.onValueChanged.AddPersistentListener(controller, "SaveMusic");
        Build.Localized("LanguageLabel", panel.transform, "Language");
        // Ukrainian comes first and English second, the same order as the two strings in each
        // LocalizationProvider entry, so the option index matches that array index.
        controller.LanguageDropdown = Build.Ui("LanguageDropdown", panel.transform).Add<Dropdown>(d => d.options.AddRange(new[] { "Українська", "English" }));
        controller.LanguageDropdown.onValueChanged.AddPersistentListener(controller, "SaveLanguage");
        Build.Button("CloseSettings", panel.transform, controller, "HidePanel");
        return panel;
    }
}
