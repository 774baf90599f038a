/*
 * Pop-up that shows a score, adds it to GameScope on IncScore and removes itself on DestroyThis.
 * SetScore must come first, otherwise IncScore adds the default 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreIncTextEffectController : MonoBehaviour
{
    public Text Text;
    private int _score;
    private Assets.Scripts.GameScope _gameScope;

    void Awake()
    {
        _gameScope = Assets.Scripts.GameScope.GetInstance();
    }

    public void SetScore(int score)
    {
        Text.text = score.ToString();
        _score = score;
    }

    public void IncScore()
    {
        _gameScope.IncScore(_score);
    }
    
    public void DestroyThis()
    {
        Object.Destroy(transform.gameObject);
    }
}
