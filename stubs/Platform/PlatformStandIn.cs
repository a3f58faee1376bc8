// Stand-in for the phone platform's part of MAUI: a dispatcher (the "main thread" runs each
// action at once on the calling thread) and the named font sizes (FontSize="Medium",
// Device.GetNamedSize). The host program and the tests call Init() before the app starts.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace RentaVik.Stubs.Platform;

public static class PlatformStandIn
{
    public static void Init()
    {
        DispatcherProvider.SetCurrent(new StandInDispatcherProvider());
        DependencyService.Register<IFontNamedSizeService, StandInFontNamedSizeService>();
    }
}

public class StandInDispatcherProvider : IDispatcherProvider
{
    private static readonly StandInDispatcher Dispatcher = new();

    public IDispatcher GetForCurrentThread() => Dispatcher;
}

public class StandInDispatcher : IDispatcher
{
    public bool IsDispatchRequired => false;

    public bool Dispatch(Action action)
    {
        action();
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        // The action runs on a thread-pool thread after the delay, where MAUI's dispatcher would
        // run it on its own thread. The timer's Tick below likewise fires on a pool thread.
        Task.Delay(delay).ContinueWith(_ => action());
        return true;
    }

    public IDispatcherTimer CreateTimer() => new StandInDispatcherTimer();
}

public class StandInDispatcherTimer : IDispatcherTimer
{
    private Timer _timer;

    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => _timer != null;
    public event EventHandler Tick;

    public void Start()
    {
        Stop();
        _timer = new Timer(_ =>
        {
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }, null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
        _timer?.Dispose();
        _timer = null;
    }
}

public class StandInFontNamedSizeService : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small or NamedSize.Caption => 12,
        NamedSize.Medium or NamedSize.Body or NamedSize.Subtitle => 16,
        NamedSize.Large => 20,
        NamedSize.Title => 24,
        _ => 14,
    };
}
