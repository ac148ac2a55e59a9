using System;
using System.ServiceProcess;
using Check;
using Microsoft.Win32;
using Xunit;

public class ServiceHelperTests : IDisposable
{
    private readonly string _name = "CheckTest" + Guid.NewGuid().ToString("N");
    private string KeyPath => @"SYSTEM\CurrentControlSet\services\" + _name;

    private ServiceController Controller()
    {
        var controller = new ServiceController();
        // Mono asks its missing service manager for a name given to the constructor; the setter
        // stores the name, then its Close throws NotImplementedException.
        try { controller.ServiceName = _name; } catch (NotImplementedException) { }
        return controller;
    }

    public void Dispose() => Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);

    [Theory]
    [InlineData(4, true)]
    [InlineData(2, false)]
    [InlineData(null, false)]
    public void AServiceIsDisabledWhenItsStartValueIsFour(int? start, bool disabled)
    {
        using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
            if (start.HasValue)
                key.SetValue("Start", start.Value, RegistryValueKind.DWord);

        Assert.Equal(disabled, ServiceHelper.serviceDisabled(Controller()));
    }

    [Fact]
    public void AServiceWithoutAKeyIsNotDisabled()
    {
        Assert.False(ServiceHelper.serviceDisabled(Controller()));
        Assert.False(ServiceHelper.serviceDisabled(null));
    }
}
