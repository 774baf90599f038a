/*
 * Fills a unit info card. SetUnit sets only the icon, while UpdateUi writes the name, the
 * localized description and a stat block of maroon rich-text numbers rounded to two decimals.
 */
namespace Assets.Scripts.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class UnitInfoModel : MonoBehaviour
    {
        public Image Icon;
        public Text Name;
        public Text Description;
        public Text Params;

        public void SetUnit(Unit unit)
        {
            Icon.overrideSprite = unit.ButtonImage;
        }

        public void UpdateUi(Unit unit)
        {
            Name.text = LocalizationProvider.GetLocalization(unit.DisplayName);
            Description.supportRichText = true;

            // The description text is looked up under the unit's display name with Description
            // appended. It goes into Params, while the stats go into Description.
            Params.text = LocalizationProvider.GetLocalization(unit.DisplayName + "Description");

            // Healers show the healing label instead of the two damage lines. Other units show
            // base damage times each koef: damage 10 with MeatDamageKoef 1.5 shows 15. Zero armor
            // prints 0, zero regeneration drops its line, and move speed is Speed times
            // MovingSpeedKoef.
            Description.text = string.Format("{0}: <color=maroon>" + Math.Round(unit.Health, 2) + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.Health))
                + string.Format("{0}: <color=maroon>" + (unit.Armor == 0 ? "0" : Math.Round(unit.Armor, 2).ToString()) + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.Armor))
                + (unit is Healer ? LocalizationProvider.GetLocalization(LocalizationConstants.Healing) + "\n"
                    : string.Format("{0}: <color=maroon>" + Math.Round(unit.GetDamageInfo() * unit.MeatDamageKoef, 2) + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.DamageMeat))
                      + string.Format("{0}: <color=maroon>" + Math.Round(unit.GetDamageInfo() * unit.ArmorDamageKoef, 2) + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.DamageArmor)))
                + string.Format("{0}: <color=maroon>" + Math.Round(unit.GetAttackSpeed(), 2) + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.Hit_min))
                + (unit.Regeneration == 0 ? string.Empty :
                 LocalizationProvider.GetLocalization(LocalizationConstants.Regeneration) + ": <color=maroon>" + Math.Round(unit.Regeneration, 2) + "</color>\n")
                + string.Format("{0}: <color=maroon>" + Math.Round(unit.Speed * unit.MovingSpeedKoef, 2) + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.MoveSpeed));
        }
    }
}
