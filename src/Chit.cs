/*
 * Debug controls: AddMoney adds 100000 to the stored money and refreshes the upgrade scene's
 * display. Each setter rewrites one of the selected level's tuning values from its input field and
 * keeps the other values as stored.
 */
using Assets.Scripts;
using Assets.Scripts.Repository;
using UnityEngine;
using UnityEngine.UI;

public class Chit : MonoBehaviour
{
    public InputField LevelPointBySecInput;
    public InputField LevelFuncShiftInput;
    public InputField LevelFuncLengthtInput;

    // Use this for initialization
    void Start ()
    {
		
	}

    public void AddMoney()
    {
        Repository.SaveMoneyGood(Repository.GetMoneyGood() + 100000);
        UpgradeSceneController.GetInstance().UpdateMoney();
    }

    public void SetLevelPointBySec()
    {
        var levelInfo = Repository.GetLevelInfo(StaticParams.SelectedLevel.Value);
        // TryParse leaves val at 0 on bad input, so unparsable text and an explicit 0 are both
        // ignored.
        float.TryParse(LevelPointBySecInput.text, out var val);
        if (val != 0)
        {
            // Rewrites the whole level record, passing the unchanged fields back.
            Repository.SaveLevel(levelInfo.Level, levelInfo.IsPerfect, val, levelInfo.FuncShift, levelInfo.FuncLength);
        }
    }

    public void SetLevelFuncShift()
    {
        var levelInfo = Repository.GetLevelInfo(StaticParams.SelectedLevel.Value);
        float.TryParse(LevelFuncShiftInput.text, out var val);
        if (val != 0)
        {
            Repository.SaveLevel(levelInfo.Level, levelInfo.IsPerfect, levelInfo.LevelPointInSec, val, levelInfo.FuncLength);
        }
    }

    public void SetLevelFuncLength()
    {
        var levelInfo = Repository.GetLevelInfo(StaticParams.SelectedLevel.Value);
        float.TryParse(LevelFuncLengthtInput.text, out var val);
        if (val != 0)
        {
            Repository.SaveLevel(levelInfo.Level, levelInfo.IsPerfect, levelInfo.LevelPointInSec, levelInfo.FuncShift, val);
        }
    }
}
