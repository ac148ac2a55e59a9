using System;
using System.Diagnostics;

// WinForms needs an X display under Mono: without one, an Xvfb (Debian package xvfb) is started for these tests.
public sealed class XDisplay : IDisposable
{
    private readonly Process _xvfb;

    public XDisplay()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
        {
            _xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp") { UseShellExecute = false, RedirectStandardOutput = true });
            Environment.SetEnvironmentVariable("DISPLAY", ":" + _xvfb.StandardOutput.ReadLine());
        }
    }

    public void Dispose()
    {
        _xvfb?.Kill();
    }
}
