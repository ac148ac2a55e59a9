using System;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using NorneZa;
using Xunit;

public class ErrorHandlerTests
{
    private readonly MemoryAppender _memory = new MemoryAppender();
    private readonly ErrorHandler _handler;

    public ErrorHandlerTests()
    {
        var repository = LogManager.CreateRepository(Guid.NewGuid().ToString());
        BasicConfigurator.Configure(repository, _memory);
        _handler = new ErrorHandler(LogManager.GetLogger(repository.Name, "test"), "app", 1.0f);
    }

    private LoggingEvent[] Events() => _memory.GetEvents();

    [Fact]
    public void ErrorsAreLoggedWithTheInnerException()
    {
        _handler.LogException("while saving", new InvalidOperationException("outer", new ArgumentException("inner")));
        _handler.LogErrorMessage("plain");

        var events = Events();
        Assert.All(events, e => Assert.Equal(Level.Error, e.Level));
        Assert.Equal("Error message : while saving", events[0].RenderedMessage);
        Assert.Contains("outer", events[1].RenderedMessage);
        Assert.Contains("Inner Excepion: System.ArgumentException: inner", events[1].RenderedMessage);
        Assert.Equal("Error message : plain", events[2].RenderedMessage);
    }

    [Fact]
    public void InfoAndWarningsAreLogged()
    {
        var inner = new ArgumentException("inner");
        _handler.LogInfo("note", new InvalidOperationException("outer", inner));
        _handler.LogWarn("careful");

        var events = Events();
        Assert.Equal(new[] { Level.Info, Level.Info, Level.Info, Level.Warn }, events.Select(e => e.Level));
        Assert.Equal("note", events[0].RenderedMessage);
        Assert.Equal("outer", events[1].ExceptionObject.Message);
        Assert.Same(inner, events[2].ExceptionObject);
        Assert.Equal("careful", events[3].RenderedMessage);
    }

    [Fact]
    public void FatalIsLoggedAndADisposedObjectIsIgnored()
    {
        _handler.HandleFatalException(new ObjectDisposedException("form"));
        try
        {
            _handler.HandleFatalException(new InvalidOperationException("broken"));
        }
        catch (TypeInitializationException)
        {
            // Mono's WinForms needs an X display for Application.Exit; the entry is written before it.
        }

        var events = Events();
        Assert.Equal(new[] { Level.Fatal, Level.Info, Level.Fatal }, events.Select(e => e.Level));
        Assert.Contains("FatalException: System.ObjectDisposedException", events[0].RenderedMessage);
        Assert.Equal("Ignored ObjectDisposedException!", events[1].RenderedMessage);
        Assert.Contains("Inner Exception: No Inner Exception.", events[2].RenderedMessage);
    }

    [Fact]
    public void TheParameterlessHandlerIsSilent()
    {
        var silent = new ErrorHandler();
        var ex = new InvalidOperationException("x", new Exception("y"));

        silent.HandleFatalException(ex);
        silent.LogException("c", ex);
        silent.LogErrorMessage("m");
        silent.LogInfo("m", ex);
        silent.LogWarn("w");
    }
}
