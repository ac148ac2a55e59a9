using System;
using Talteto.Core.Commons.Models;
using Talteto.Radio.Commons.Models;
using Talteto.Radio.Playback.Enums;

namespace Talteto.Radio.Playback.Interfaces
{
    public delegate void DataAvailableHandler(byte[] data, int offset, int count);

    /// <summary>
    /// Plays a station's stream and tells what it receives.
    /// </summary>
    public interface IRadioPlayer : IDisposable
    {
        event Action<Station> Connected;

        event Action<Song> OnNewSong;

        event Action<AggregateException> OnPlayFaulted;

        event Action<AggregateException> OnProbingFaulted;

        /// <summary>Each piece of the stream as it arrives, without the station's title information.</summary>
        event DataAvailableHandler OnDataAvailable;

        event Action<StreamState> StreamStateChanged;

        /// <summary>0 to 100.</summary>
        int Volume { get; set; }

        /// <summary>The format of the connected stream; null before a connection.</summary>
        WaveFormat WaveFormat { get; }

        void Load(Station station);

        void Play();

        void Stop();
    }
}
