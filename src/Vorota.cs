/*
 * Drives a gate's open and close animation from the positions of living player units. Each frame
 * it opens when any such unit stands between the OpenPoint and ClosePoint x values, and it closes
 * once none does. The _vorotaIsOpened flag makes the animator bools change only on these
 * transitions.
 */
using System.Linq;
using UnityEngine;

public class Vorota : MonoBehaviour
{
    private Animator _animator;
    private bool _vorotaIsOpened = false;
    private const string NeedOpenDoor = "NeedOpenDoor";
    private const string NeedCloseDoor = "NeedCloseDoor";
    private Assets.Scripts.GameScope _gameScope;
    public GameObject OpenPoint;
    public GameObject ClosePoint;
    private float _openPointX, _closePointX;

    // Use this for initialization
    void Start()
    {
        _gameScope = Assets.Scripts.GameScope.GetInstance();
        _animator = GetComponent<Animator>();
        _openPointX = OpenPoint.transform.position.x;
        _closePointX = ClosePoint.transform.position.x;
    }

    // Update is called once per frame
    void Update()
    {
        if (NeedOpen())
        {
            Open();
        }
        else if (NeedClose())
        {
            Close();
        }
    }

    private void Close()
    {
        _vorotaIsOpened = false;
        _animator.SetBool(NeedOpenDoor, false);
        _animator.SetBool(NeedCloseDoor, true);
    }

    private void Open()
    {
        _vorotaIsOpened = true;
        _animator.SetBool(NeedOpenDoor, true);
        _animator.SetBool(NeedCloseDoor, false);
    }

    private bool NeedClose()
    {
        if (!(_vorotaIsOpened)) return false;

        // Entries that are null, dead or not a Unit are skipped; with no units left, All is true
        // and the gate closes.
        return _gameScope.PlayerUnits.Where(unit => unit != null && Unit.IsAlive(unit) && unit is Unit).All(unit => !BetweenPoints(unit.GetCurrentPosition().x));
    }

    private bool NeedOpen()
    {
        if ((_vorotaIsOpened)) return false;

        return _gameScope.PlayerUnits.Where(unit => unit != null && Unit.IsAlive(unit) && unit is Unit).Any(unit => BetweenPoints(unit.GetCurrentPosition().x));
    }

    private bool BetweenPoints(float position)
    {
        // Inclusive range, whichever point is on the left: with close 2 and open 5, x = 2 and 3
        // count but 6 does not.
        return !(position < _closePointX && position < _openPointX) && !(position > _closePointX && position > _openPointX);
    }
}
