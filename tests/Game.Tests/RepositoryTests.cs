using System.Linq;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using UnityEngine;
using Xunit;

public class RepositoryTests
{
    // Repository writes Base64 values under Base64 keys; this reads one back as plain text.
    private static string Saved(string key) => Encoder.Base64Decode(PlayerPrefs.GetString(Encoder.Base64Encode(key)));

    [Fact]
    public void UnitUpgradesAreSavedAndReadBack()
    {
        PlayerPrefs.DeleteAll();
        var unit = new GameAssets().PlayerUnits[0].GetComponent<Unit>();
        unit.Name = "RepoTestUnit57";
        var levels = new[] { 3, 1, 4, 0, 2 };
        for (var i = 0; i < levels.Length; i++) unit.UpgradeStrategies[i].Level = levels[i];
        Assert.False(Repository.IsUnitUnlocked(unit.Name));

        Repository.SaveUpgrade(unit);
        unit.UpgradeStrategies[0].Level = 5; // a second save overwrites the first
        Repository.SaveUpgrade(unit);
        levels[0] = 5;

        Assert.True(Repository.IsUnitUnlocked(unit.Name));
        var saved = JsonUtility.FromJson<SaveModel>(Saved("units")).Units.Single(u => u.Name == unit.Name);
        for (var i = 0; i < levels.Length; i++)
        {
            var name = unit.UpgradeStrategies[i].Name;
            Assert.Equal(levels[i], Repository.GetUpgradeUnitLevel(unit.Name, name));
            Assert.Equal(levels[i], saved.UpdateStrategies.Single(s => s.Name == name).Level);
        }
        Assert.Equal(0, Repository.GetUpgradeUnitLevel(unit.Name, "NoSuchStrategy"));
    }

    [Fact]
    public void LevelInfoIsSavedAndReadBack()
    {
        PlayerPrefs.DeleteAll();
        Repository.SaveLevel(57, false, 10f, 1f, 2f);
        Repository.SaveLevel(57, true, 61.5f, 1.75f, 3.25f); // overwrites
        Repository.SaveLevel(58, false, 7f, 0f, 0f);

        var info = Repository.GetLevelInfo(57);
        Assert.Equal((57, true, 61.5f, 1.75f, 3.25f), (info.Level, info.IsPerfect, info.LevelPointInSec, info.FuncShift, info.FuncLength));
        Assert.Equal(7f, Repository.GetLevelInfo(58).LevelPointInSec);

        var saved = JsonUtility.FromJson<LevelSaveModel>(Saved("levels")).Levels;
        var level57 = saved.Single(l => l.Level == 57);
        Assert.Equal((true, 61.5f, 1.75f, 3.25f), (level57.IsPerfect, level57.LevelPointInSec, level57.FuncShift, level57.FuncLength));
        Assert.Equal(7f, saved.Single(l => l.Level == 58).LevelPointInSec);
    }

    [Fact]
    public void MoneyIsKeptPerSide()
    {
        PlayerPrefs.DeleteAll();
        Repository.SaveMoney(Race.People, 1234);
        Repository.SaveMoney(Race.Undead, 567);

        Assert.Equal(1234, Repository.GetMoneyGood());
        Assert.Equal(567, Repository.GetMoneyBad());
        Assert.Equal(1234, Repository.GetMoney(Race.People));
        Assert.Equal(567, Repository.GetMoney(Race.Undead));
        Assert.Equal("1234", Saved("moneyGood"));
    }

    [Fact]
    public void StartFlagsFlipOnceSet()
    {
        PlayerPrefs.DeleteAll();
        Assert.True(Repository.GetIsFirstStart());
        Assert.False(Repository.GetIsTutorialComplete());
        Assert.False(Repository.IsGameInitialized());

        Repository.FirstStartComplete();
        Assert.False(Repository.GetIsFirstStart());
        Assert.False(Repository.GetIsTutorialComplete());

        Repository.SetIsTutorialComplete();
        Assert.True(Repository.GetIsTutorialComplete());
        Assert.False(Repository.IsGameInitialized());

        Repository.InitGame();
        Assert.True(Repository.IsGameInitialized());
    }

    [Fact]
    public void LocalizationFollowsTheSavedLanguage()
    {
        PlayerPrefs.DeleteAll();
        LocalizationProvider.SetLanguage(0);
        Assert.Equal(("Ukrainian", "Перемога!"), (LocalizationProvider.GetLanguage(), LocalizationProvider.GetLocalization("Victory")));
        Assert.Equal("NoSuchKey57", LocalizationProvider.GetLocalization("NoSuchKey57"));

        LocalizationProvider.SetLanguage(1);
        Assert.Equal(("English", "Victory!"), (LocalizationProvider.GetLanguage(), LocalizationProvider.GetLocalization("Victory")));
        Assert.Equal("NoSuchKey57", LocalizationProvider.GetLocalization("NoSuchKey57"));
        PlayerPrefs.DeleteAll();
    }
}
