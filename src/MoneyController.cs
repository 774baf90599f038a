/*
 * Shows the balance of the selected side: People reads the good-side money, and any other side
 * reads the bad-side money. It is drawn once at Start, so later changes need an explicit
 * UpdateMoney call.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyController : MonoBehaviour
{
    public Text MoneyText;

    void Start()
    {
        UpdateMoney();


    }

    void Update()
    {
        
    }

    public void UpdateMoney()
    {
        if(Assets.Scripts.StaticParams.SelectedSide == Race.People)
        {
            MoneyText.text = Assets.Scripts.Repository.Repository.GetMoneyGood().ToString();
        }
        else
        {
            MoneyText.text = Assets.Scripts.Repository.Repository.GetMoneyBad().ToString();
        }
    }
}
