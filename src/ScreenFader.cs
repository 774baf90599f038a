using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Moves the alpha of a full-screen image. A scene opens dark with the fader enabled in the Out state: it
/// clears the screen after fromOutDelay, calls Action and switches itself off. Set to In and enabled, it
/// darkens the screen after fromInDelay and calls Action; an Action that re-arms the fader starts the next
/// fade, with enableAfterFinish the screen stays dark (a scene load follows), else it clears again after
/// fromOutDelay and switches itself off.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    public enum FadeState
    {
        In,
        Out
    }

    public Image FadeImage;
    public float FadeSpeed = 2f;
    public FadeState fadeState = FadeState.Out;
    public float fromInDelay;
    public float fromOutDelay;
    public bool enableAfterFinish;
    public Action Action;

    private float _delay;
    private bool _isClearingAfterIn;

    void Update()
    {
        var color = FadeImage.color;
        if (fadeState == FadeState.In)
        {
            if (_delay < fromInDelay)
            {
                _delay += Time.deltaTime;
                return;
            }
            color.a = Math.Min(1f, color.a + FadeSpeed * Time.deltaTime);
            FadeImage.color = color;
            if (color.a < 1f) return;

            _delay = 0;
            var action = Action;
            if (action != null) action();
            if (Action != action) return;
            if (enableAfterFinish)
            {
                enabled = false;
                return;
            }
            fadeState = FadeState.Out;
            _isClearingAfterIn = true;
            return;
        }

        if (_delay < fromOutDelay)
        {
            _delay += Time.deltaTime;
            return;
        }
        color.a = Math.Max(0f, color.a - FadeSpeed * Time.deltaTime);
        FadeImage.color = color;
        if (color.a > 0f) return;

        _delay = 0;
        enabled = false;
        if (!_isClearingAfterIn && Action != null) Action();
        _isClearingAfterIn = false;
    }
}
