// Stand-in for the HSV colour picker asset: a plain component holding the current colour; setting it
// raises onValueChanged, as the picker's sliders would.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public class ColorChangedEvent : UnityEvent<Color>
{
}

public class ColorPicker : MonoBehaviour
{
    [SerializeField] private Slider _alphaSlider;

    private Color _currentColor = Color.white;

    public ColorChangedEvent onValueChanged = new ColorChangedEvent();

    /// <summary>The slider for the colour's alpha; hidden where alpha is not picked.</summary>
    public Slider AlphaSlider => _alphaSlider;

    public Color CurrentColor
    {
        get => _currentColor;
        set
        {
            _currentColor = value;
            onValueChanged.Invoke(value);
        }
    }
}
