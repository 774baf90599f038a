/*
 * Shows and hides a tutorial panel by setting its Animator State to 1 or 2, and can destroy its
 * own object.
 */
using UnityEngine;

public class BossTutorialPanelController : MonoBehaviour
{
    private Animator _animator;

    void Awake ()
    {
        _animator = GetComponent<Animator>();
    }

    public void ShowPanel()
    {
        _animator.SetInteger("State", 1);
    }

    public void HidePanel()
    {
        _animator.SetInteger("State", 2);
    }

    public void DestroyThis()
    {
        Destroy(transform.gameObject);
    }
}
