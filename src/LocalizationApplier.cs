using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps this object's Text set to the localization of ResourceName. It remembers the language it
/// used and, on each LateUpdate, reloads the text only when LocalizationProvider reports a
/// different language.
/// </summary>
public class LocalizationApplier : MonoBehaviour {

	public string ResourceName;
	private string _currentLanguage;
	private Text _text;

	void Awake()
	{
		this._text = GetComponent<Text>();
		this.UpadateText();
	}

	private void UpadateText()
	{
		this._currentLanguage = Assets.Scripts.UI.LocalizationProvider.GetLanguage();
		this._text.text = Assets.Scripts.UI.LocalizationProvider.GetLocalization(ResourceName);
	}

	void LateUpdate () 
	{
		if(this._currentLanguage != Assets.Scripts.UI.LocalizationProvider.GetLanguage())
			this.UpadateText();
	}
}
