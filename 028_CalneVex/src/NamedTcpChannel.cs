  /*
   * Builds and registers .NET Remoting TCP channels through a lazily created shared instance.
   * Client channels listen on a port the OS chooses, and server channels listen on a given port.
   * Each channel gets a name, which is a fresh GUID unless the caller supplies one.
   */
  using System;
  using System.Collections;
  using System.Runtime.Remoting.Channels;
  using System.Runtime.Remoting.Channels.Tcp;

  namespace CalneVex
  {
    public class NamedTcpChannel
    {
      private static NamedTcpChannel _namedTcpChannel;
      public static NamedTcpChannel Instance
      {
        get
        {
          // Assigns and returns in one expression: the first call stores a new instance, and later
          // calls reuse it.
          return _namedTcpChannel = _namedTcpChannel ?? new NamedTcpChannel();
        }
      }

      public void UnregisterTcpChannel(TcpChannel tcpChannel)
      {
        ChannelServices.UnregisterChannel(tcpChannel);
      }

      public void RegisterTcpChannel(TcpChannel tcpChannel)
      {
        ChannelServices.RegisterChannel(tcpChannel, false);
      }

      public TcpChannel GetTcpClientChannel()
      {
        var clientProvider = new BinaryClientFormatterSinkProvider();
        var serverProvider = new BinaryServerFormatterSinkProvider();

        //PortNumber 0 means that I want the OS to generate a "random" port number
        var props = new Hashtable
        {
            {"port",  0},
            {"name", Guid.NewGuid().ToString()}
        };

        // The GUID name lets several such channels be registered at once, since ChannelServices
        // rejects a second channel whose name is already registered.
        return new TcpChannel(props, clientProvider, serverProvider);
      }

      public TcpChannel GetTcpServerChannel(int port)
      {
        return GetTcpServerChannel(Guid.NewGuid().ToString(), port);
      }

      public TcpChannel GetTcpServerChannel(string channelName, int port)
      {
        BinaryClientFormatterSinkProvider clientProvider = null;
        var serverProvider = new BinaryServerFormatterSinkProvider();
        var props = new Hashtable
        {
            {"port",  port},
            {"name", channelName}
        };

        return new TcpChannel(props, clientProvider, serverProvider);
      }
    }
  }
