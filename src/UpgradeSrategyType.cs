/*
 * Component that tags a GameObject with an upgrade strategy kind chosen in the inspector.
 */
using UnityEngine;

public class UpgradeSrategyType : MonoBehaviour
{

  public UpgradeSrategyTypeEnum SrategyType;

}
