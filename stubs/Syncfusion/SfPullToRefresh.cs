// Stand-in for Syncfusion's pull-to-refresh: a content slot that raises Refreshing when swiped down.
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.PullToRefresh;

public class SfPullToRefresh : ContentView
{
    public SfPullToRefresh()
    {
        var pull = new SwipeGestureRecognizer { Direction = SwipeDirection.Down };
        pull.Swiped += (sender, e) => Refreshing?.Invoke(this, EventArgs.Empty);
        GestureRecognizers.Add(pull);
    }

    public event EventHandler Refreshing;

    public bool IsRefreshing { get; set; }
}
