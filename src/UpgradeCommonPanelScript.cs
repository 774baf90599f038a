/*
 * Plays the show animation when the common-upgrade panel appears; HidePanel switches the menu back
 * and plays the hide animation, and ClosePanel destroys the object.
 */
using UnityEngine;

public class UpgradeCommonPanelScript : MonoBehaviour
{
    private Animator _animator;
    private const string CommonUpgradePanelAnimState = "CommonUpgradePanelAnimState";
    private MenuSwithcer _menuSwithcer;


    void Awake()
    {
        _animator = this.GetComponent<Animator>();
        _animator.SetInteger(CommonUpgradePanelAnimState, (int)CommonUpgradePanelState.Show);
        _menuSwithcer = MenuSwithcer.GetInstance();
    }

    public void ClosePanel()
    {
        Destroy(this.gameObject);
    }

    public void HidePanel()
    {
        _menuSwithcer.SwitchStateToUpgradePage();
        _animator.SetInteger(CommonUpgradePanelAnimState, (int) CommonUpgradePanelState.Hide);
    }



}
