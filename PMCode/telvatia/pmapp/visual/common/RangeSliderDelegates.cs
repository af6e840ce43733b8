/*
 * Signature of RangeSlider.OnValueChanged: the slider, then its lower and upper values.
 */
namespace telvatia.pmapp.visual.common
{
    public delegate void RangeSliderValueChangedEventHandler(object sender, double Lower, double Upper);
}
