// Stand-in for Syncfusion's busy indicator: a plain MAUI activity indicator with a title below it.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Core;

/// <summary>
/// Wraps an ActivityIndicator and title; AnimationType, SizeFactor and DurationFactor are stored
/// but ignored here, unlike Syncfusion's, which shape the animation.
/// </summary>
public enum AnimationType
{
    LinearMaterial
}

public class SfBusyIndicator : ContentView
{
    readonly ActivityIndicator _indicator = new();
    readonly Label _title = new() { HorizontalTextAlignment = TextAlignment.Center };

    public SfBusyIndicator()
    {
        _title.SetBinding(IsVisibleProperty, new Binding(nameof(ActivityIndicator.IsRunning), source: _indicator));
        Content = new VerticalStackLayout { Children = { _indicator, _title } };
    }

    public bool IsRunning
    {
        get => _indicator.IsRunning;
        set => _indicator.IsRunning = value;
    }

    public string Title
    {
        get => _title.Text;
        set => _title.Text = value;
    }

    public Color TextColor
    {
        get => _title.TextColor;
        set => _title.TextColor = value;
    }

    public AnimationType AnimationType { get; set; }

    public double SizeFactor { get; set; }

    public double DurationFactor { get; set; }
}
