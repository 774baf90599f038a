using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the selected level number, counted from 1, on this object's Text. If no level is selected
/// at start, it picks the side's highest open level, and LateUpdate rewrites the number every frame
/// so it follows later changes.
/// </summary>
public class LevelController : MonoBehaviour
{
	Text _text;
	public Race Race;

	void Start()
	{
		_text = this.transform.GetComponent<Text>();
		if (!Assets.Scripts.StaticParams.SelectedLevel.HasValue)
		{
			Assets.Scripts.StaticParams.SelectedLevel = Assets.Scripts.Repository.Repository.GetMaxLevel(Assets.Scripts.StaticParams.SelectedSide);
		}
		this._text.text = (Assets.Scripts.StaticParams.SelectedLevel.Value + 1).ToString();
	}

	void LateUpdate()
	{
        this._text.text = (Assets.Scripts.StaticParams.SelectedLevel.Value + 1).ToString();
	}
}
