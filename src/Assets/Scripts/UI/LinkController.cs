/*
 * Opens the configured Link through Application.OpenURL when OpenLink is called.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class LinkController : MonoBehaviour
    {
        public string Link;

        public void OpenLink()
        {
            Application.OpenURL(Link);
        }
    }
}
