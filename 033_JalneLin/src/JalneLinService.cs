/*
 * Identifies music through a REST music service and two local command-line tools. Text searches go
 * straight to the release endpoint. For audio, an mp3 is converted to a temporary wav with ffmpeg,
 * fpcalc turns the wav into a fingerprint and duration, and the fingerprint endpoint answers with
 * candidate tracks, which are scored, sorted and optionally merged. Each public request method
 * first clears LastResponse, LastFingerprint and LastLength and then refills them, so they
 * describe only the latest call on the instance. Covers are fetched separately, first from an
 * Asin-based image address and then from the Cover Art Archive by release Mid, and 1x1 placeholder
 * images are rejected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media.Imaging;
using JalneLin.Exceptions;
using JalneLin.Helper;
using JalneLin.JsonWrapper;
using JalneLin.Model;
using JalneLin.SerializationModel;
using Newtonsoft.Json.Linq;
using RestSharp;
using Country = JalneLin.SerializationModel.Country;
using FingerprintResult = JalneLin.SerializationModel.FingerprintResult;
using Release = JalneLin.Model.Release;

namespace JalneLin
{
    /// <summary>
    /// Every REST call goes through one RestClient per instance. The Last* properties are
    /// overwritten by each call, so read them right after the call they belong to.
    /// </summary>
    public class JalneLinService
    {
        // ReSharper disable once InconsistentNaming

        [Flags]
        private enum MoveFileFlags
        {
            MOVEFILE_REPLACE_EXISTING = 0x00000001,
            MOVEFILE_COPY_ALLOWED = 0x00000002,
            MOVEFILE_DELAY_UNTIL_REBOOT = 0x00000004,
            MOVEFILE_WRITE_THROUGH = 0x00000008,
            MOVEFILE_CREATE_HARDLINK = 0x00000010,
            MOVEFILE_FAIL_IF_NOT_TRACKABLE = 0x00000020
        }

        /// <summary>
        /// None returns tracks as the service sent them. TracksById folds entries that share a Mid.
        /// TracksByName does the same and then also folds entries whose lower-cased artist and
        /// title match.
        /// </summary>
        public enum MergeMethod
        {
            None,
            TracksById,
            TracksByName
        }

        /// <summary>
        /// Default root for relative request paths such as release/. ServiceUrl can replace it for
        /// one instance.
        /// </summary>
        private const string BaseUrl = "https://music-api.example/v5/";
        /// <summary>
        /// Used by every service request. The constructor registers a JSON handler on it so that
        /// Execute&lt;T&gt; can fill typed results.
        /// </summary>
        private readonly RestClient _client;

        /// <summary>
        /// Called only with a null new name and the delay-until-reboot flag, which asks Windows to
        /// remove the file at the next restart. The bool result is not checked.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

        /// <summary>
        /// Http answer from last request
        /// </summary>
        public string LastResponse { get; private set; }

        /// <summary>
        /// Fingerprint from last RecognizeWavFile call
        /// </summary>
        public string LastFingerprint { get; private set; }

        /// <summary>
        /// Length from last RecognizeWavFile call in seconds
        /// </summary>
        public string LastLength { get; private set; }

        /// <summary>
        /// Preferred folder for the intermediate wav. It is ignored when empty or when it is not an
        /// existing directory; see GetTempFolder.
        /// </summary>
        public string TempFolder { get; set; }

        /// <summary>
        /// Address of the music service the requests go to; BaseUrl unless set otherwise.
        /// </summary>
        public Uri ServiceUrl { get { return _client.BaseUrl; } set { _client.BaseUrl = value; } }

        /// <summary>
        /// customTempFolder may be null, in which case wav files go to the system temp path.
        /// </summary>
        public JalneLinService(string customTempFolder = null)
        {
            _client = new RestClient(BaseUrl);
            // Responses with content type application/json are handed to
            // JsonNetDeserializerWrapper to build the Data object.
            _client.AddHandler("application/json", new JsonNetDeserializerWrapper());
            TempFolder = customTempFolder;
        }

        /// <summary>
        /// Recognize the release by name.
        /// </summary>
        /// <param name="text">Like 'Kodaline - In a Perfect World', 'Kodaline In a Perfect World'</param>
        /// <returns></returns>
        public List<Release> RecognizeReleasesByText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new System.ArgumentNullException("text");
            }

            // Cleared first so that after this call they never hold values from an earlier one.
            // Only LastResponse is refilled by this method.
            LastResponse = null;
            LastFingerprint = null;
            LastLength = null;

            var result = new List<Release>();
            var request = new RestRequest("release/", Method.GET);
            // The text is sent unchanged as the query parameter, so both forms in the summary take
            // the same path.
            request.AddParameter("query", text);
            // RestSharp's Execute reports HTTP and network failures through StatusCode,
            // ResponseStatus and ErrorException instead of throwing, and the else branch below
            // inspects these.
            var response = _client.Execute<ReleaseResult>(request);       
            LastResponse = response.Content;
            // Data is null when deserialization failed or no usable answer arrived. A parsed
            // answer with no releases gives an empty list, not an error.
            var rels = response.Data;
            if (rels != null)
            {
                if (rels.InternalReleases != null && rels.InternalReleases.Length > 0)
                {
                    foreach (var rel in rels.InternalReleases)
                    {
                        Release newRelease = new Release(rel);
                        result.Add(newRelease);
                    }
                }
            }
            else
            {
                // The checks run in order. A 200 with a parse error means the body was not the
                // expected JSON. A 404 is reported as a service outage. Status 0 with an error
                // state and no content means no HTTP answer arrived. Any other non-200 status
                // becomes HttpException. A 200 with null Data and no parse error throws nothing
                // and returns the empty list.
                if (response.StatusCode == HttpStatusCode.OK && response.ErrorException != null)
                    throw new JsonParseException("Json parse error", response.ErrorException);
                else if (response.StatusCode == HttpStatusCode.NotFound)
                    throw new ServiceConnectionException("Service is not available, because of a server error");
                else if ((int)response.StatusCode == 0 && response.ResponseStatus == ResponseStatus.Error &&
                         string.IsNullOrEmpty(response.Content))
                    throw new ConnectionException(
                        "Server is not reachable. Can be caused by missing internet connection, a firewall or if the server is down.");
                else if (response.StatusCode != HttpStatusCode.OK)
                    throw new HttpException(response.StatusDescription, response.StatusCode);
            }

            return result;
        }

        /// <summary>
        /// Loads and assigns release tracks to the release
        /// </summary>
        /// <param name="release">Release</param>
        public void LoadTracks(Release release)
        {
            List<ReleaseTrack> tracks = GetTracksForRelease(release);
            // The tracks and the loaded flag are assigned only after the request succeeds. If
            // GetTracksForRelease throws, the release is left unchanged.
            release.ReleaseTracks = tracks;
            release.ReleaseTracksLoaded = true;
        }

        /// <summary>
        /// Looks tracks up by medium ids when the release has any, and by its Id otherwise. Results
        /// and exceptions follow the same rules as RecognizeReleasesByText.
        /// </summary>
        public List<ReleaseTrack> GetTracksForRelease(Release release)
        {
            if (release == null)
            {
                throw new System.ArgumentNullException("release");
            }

            // At least one of Id or a non-empty MediumIds list is required. When both are present,
            // MediumIds is used.
            if (string.IsNullOrEmpty(release.Id) && (release.MediumIds == null || release.MediumIds.Count <= 0))
            {
                throw new ArgumentException("release does not contain id or mediumId");
            }

            LastResponse = null;
            LastFingerprint = null;
            LastLength = null;

            var result = new List<ReleaseTrack>();
            var request = new RestRequest("tracks/", Method.GET);
            if (release.MediumIds != null && release.MediumIds.Count > 0)
            {
                // Joins the ids with semicolons and no trailing separator; for example, [a, b, c]
                // becomes a;b;c.
                var mediumIds = new StringBuilder();
                for (int i = 0; i < release.MediumIds.Count; i++)
                {
                    mediumIds.Append(release.MediumIds[i]);
                    if (i != release.MediumIds.Count - 1)
                    { mediumIds.Append(";"); }
                }

                request.AddParameter("mediumids", mediumIds.ToString());
            }
            else
                request.AddParameter("releaseid", release.Id);

            var response = _client.Execute<TracksForReleaseResult>(request);
            LastResponse = response.Content;
            var tracksResult = response.Data;
            if (tracksResult != null)
            {
                if (tracksResult.Tracks != null && tracksResult.Tracks.Length > 0)
                {
                    foreach (InternalReleaseTrack track in tracksResult.Tracks)
                    {
                        ReleaseTrack newRelease = new ReleaseTrack(track);
                        result.Add(newRelease);
                    }
                }
            }
            else
            {
                // Same error mapping, in the same order, as in RecognizeReleasesByText.
                if (response.StatusCode == HttpStatusCode.OK && response.ErrorException != null)
                    throw new JsonParseException("Json parse error", response.ErrorException);
                else if (response.StatusCode == HttpStatusCode.NotFound)
                    throw new ServiceConnectionException("Service is not available, because of a server error");
                else if ((int)response.StatusCode == 0 && response.ResponseStatus == ResponseStatus.Error &&
                         string.IsNullOrEmpty(response.Content))
                    throw new ConnectionException(
                        "Server is not reachable. Can be caused by missing internet connection, a firewall or if the server is down.");
                else if (response.StatusCode != HttpStatusCode.OK)
                    throw new HttpException(response.StatusDescription, response.StatusCode);
            }

            return result;
        }

        /// <summary>
        /// Recognizes an audio file (mp3 or wav). Outputs result tracks.
        /// </summary>
        /// <param name="filePath">Path to MP3 file</param>
        /// <param name="mergeMethod">After recognition, should tracks be merged/filtered?</param>
        /// <returns>List of recognized tracks</returns>
        public List<Track> RecognizeMp3File(string filePath, MergeMethod mergeMethod = MergeMethod.None)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                throw new FileNotFoundException("File not found!");
            }

            // Cleared here too, because a conversion failure throws before RecognizeWavFile would
            // clear them.
            LastResponse = null;
            LastFingerprint = null;
            LastLength = null;

            // UseFfmpeg throws if the tool is missing or exits with a non-zero code, so reaching
            // the next check means ffmpeg reported success.
            string wavFile = UseFfmpeg(filePath);
            // Catches an exit code of 0 that still produced no file.
            if (!File.Exists(wavFile))
            {
                throw new ApplicationException("Wav file could not be generated!");
            }

            // Recognition runs before cleanup, and an exception from it propagates without
            // reaching the delete below.
            var result = RecognizeWavFile(wavFile, mergeMethod);

            try
            {
                // A file still held open by another process raises IOException. In that case
                // deletion is scheduled for the next reboot and the call still returns its result.
                File.Delete(wavFile);
            }
            catch (IOException)
            {
                MoveFileEx(wavFile, null, MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);
            }
            return result;
        }

        /// <summary>
        /// Recognizes an audio file (mp3 or wav). Outputs result tracks sorted by artist names. 
        /// </summary>
        /// <param name="filePath">Path to MP3 file</param>
        /// <param name="mergeMethod">After recognition, should tracks be merged/filtered?</param>
        /// <returns></returns>
        public Dictionary<string, List<Track>> RecognizeMp3FileByArtists(string filePath, MergeMethod mergeMethod = MergeMethod.None)
        {
            // Groups tracks by exact ArtistName, using the dictionary's default case-sensitive
            // comparer, and drops tracks with a null or empty artist. For example, two tracks by A
            // and one by B give A→[t1, t2] and B→[t3]. The result is null, not an empty
            // dictionary, when recognition found nothing.
            List<Track> tracks = RecognizeMp3File(filePath, mergeMethod);

            if (tracks != null && tracks.Count > 0)
            {
                var dict = new Dictionary<string, List<Track>>();
                foreach (Track track in tracks)
                {
                    if (!string.IsNullOrEmpty(track.ArtistName))
                    {
                        if (dict.ContainsKey(track.ArtistName))
                        {
                            if (dict[track.ArtistName] == null)
                            {
                                dict[track.ArtistName] = new List<Track>();
                            }
                            dict[track.ArtistName].Add(track);
                        }
                        else
                        {
                            dict.Add(track.ArtistName, new List<Track> { track });
                        }
                    }
                }
                return dict;
            }
            return null;
        }

        /// <summary>
        /// Recognizes an audio file (wav). Outputs result tracks.
        /// </summary>
        /// <param name="filePath">Path to wav file</param>
        /// <param name="mergeMethod">Merge method</param>
        /// <returns></returns>
        public List<Track> RecognizeWavFile(string filePath, MergeMethod mergeMethod = MergeMethod.None)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                throw new FileNotFoundException("File not found!");
            }

            LastResponse = null;
            LastFingerprint = null;
            LastLength = null;

            string fingerprint;
            string length;
            // If fpcalc printed no duration or no fingerprint line, no request is sent and an
            // empty list is returned, with LastFingerprint and LastLength left null.
            GetFingerprintAndDuration(filePath, out fingerprint, out length);
            if (string.IsNullOrEmpty(fingerprint) || string.IsNullOrEmpty(length))
            {
                return new List<Track>();
            }

            // Stored before the request, so they are still available if the request throws.
            LastFingerprint = fingerprint;
            LastLength = length;

            var trackResults = RequestTrackInformation(fingerprint, length);
            if (mergeMethod == MergeMethod.None)
            {
                return trackResults;
            }

            return Merge(trackResults, mergeMethod);
        }

        /// <summary>
        /// Works in two passes over one reused dictionary. Pass one keeps the first track for each
        /// Mid and appends the Releases of later duplicates to it, leaving its Score and Sources as
        /// they were. For TracksByName, pass two keys on lower-cased artist-dash-title, appends
        /// Releases and keeps the larger Score and Sources. The surviving Track objects and their
        /// Releases lists are changed in place, so items of the caller's list are modified too.
        /// </summary>
        private List<Track> Merge(List<Track> tracks, MergeMethod mergeMethod)
        {
            if (mergeMethod == MergeMethod.None)
            {
                return tracks;
            }
            // Null, empty or single-item input has nothing to merge and is returned as is.
            if (tracks == null || tracks.Count <= 1)
            {
                return tracks;
            }

            var temp = new Dictionary<string, Track>();

            foreach (Track track in tracks)
            {
                // Track.Mid must not be null, because Dictionary rejects null keys.
                if (temp.ContainsKey(track.Mid))
                {
                    temp[track.Mid].Releases.AddRange(track.Releases);
                }
                else
                {
                    temp.Add(track.Mid, track);
                }
            }

            // The list is rebuilt from the first pass so that the name pass sees each Mid only
            // once.
            tracks = temp.Values.ToList();

            // Cleared so the same dictionary can hold the name keys.
            temp.Clear();

            if (mergeMethod != MergeMethod.TracksById)
            {
                foreach (Track track in tracks)
                {
                    // For example, artist Foo and title Bar give foo-bar, and FOO with bar gives
                    // the same key. A null part concatenates as empty, so a null artist with title
                    // Bar gives -bar. ToLower uses the current culture.
                    string key = (track.ArtistName + "-" + track.Title).ToLower();
                    if (temp.ContainsKey(key))
                    {
                        temp[key].Releases.AddRange(track.Releases);
                        // The surviving entry takes the larger Score and the larger Sources of the
                        // two.
                        if (temp[key].Score < track.Score)
                        {
                            temp[key].Score = track.Score;
                        }
                        if (temp[key].Sources < track.Sources)
                        {
                            temp[key].Sources = track.Sources;
                        }
                    }
                    else
                    {
                        temp.Add(key, track);
                    }
                }
                tracks = temp.Values.ToList();

                temp.Clear();
            }
            return tracks;
        }
        
        private string GetTempFolder()
        {
            // Falls back to the system temp path when TempFolder is unset or no longer exists.
            if (!string.IsNullOrEmpty(TempFolder) && Directory.Exists(TempFolder))
            {
                return TempFolder;
            }

            return Path.GetTempPath();
        }
        
        /// <summary>
        /// Converts the input file to wav with ffmpeg and returns the path of the new file.
        /// ffmpeg.exe is taken from an ffmpeg32bit or ffmpeg64bit folder next to the entry
        /// assembly, or else by its bare name. On a non-zero exit the captured stderr text becomes
        /// the FfmpegException message.
        /// </summary>
        private string UseFfmpeg(string pathToMp3File)
        {
            if (string.IsNullOrEmpty(pathToMp3File) || !File.Exists(pathToMp3File))
            {
                throw new FileNotFoundException("File not found!");
            }

            string tempFolder = GetTempFolder();
            // GetTempFolder already falls back to the system temp path, so these steps apply only
            // if that path is empty or missing: first the input file's own folder, then local
            // application data.
            if (string.IsNullOrEmpty(tempFolder) || !Directory.Exists(tempFolder))
            {
                tempFolder = Path.GetDirectoryName(pathToMp3File);
            }

            if (string.IsNullOrEmpty(tempFolder) || !Directory.Exists(tempFolder))
            {
                tempFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            }

            string wavFile = Path.Combine(tempFolder, Path.GetFileNameWithoutExtension(pathToMp3File) + ".wav");

            // An existing wav with the same base name is never overwritten; a GUID is appended
            // instead. For example, song.mp3 gives song.wav, or song<guid>.wav if that name is
            // taken.
            if (File.Exists(wavFile))
            {
                wavFile = Path.Combine(tempFolder, Path.GetFileNameWithoutExtension(pathToMp3File) + Guid.NewGuid() + ".wav");
            }

            // Both paths are quoted so that paths with spaces stay single arguments. ffmpeg picks
            // the wav format from the output extension.
            string args = string.Format("-i \"{0}\" \"{1}\"", pathToMp3File, wavFile);

            string ffmpeg = "ffmpeg.exe";

            // Without an entry assembly, or without a location for it, the bare name is kept, and
            // File.Exists then checks it against the working directory.
            if (Assembly.GetEntryAssembly() != null && !string.IsNullOrEmpty(Assembly.GetEntryAssembly().Location))
            {
                string dllDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                if (!string.IsNullOrEmpty(dllDir))
                {
                    string ffmpegDir = Path.Combine(dllDir, "ffmpeg32bit");
                    // IntPtr.Size is 8 in a 64-bit process, so the tool matches the bitness of the
                    // process, not of the OS.
                    if (IntPtr.Size == 8)
                    {
                        ffmpegDir = Path.Combine(dllDir, "ffmpeg64bit");
                    }

                    ffmpeg = Path.Combine(ffmpegDir, "ffmpeg.exe");
                }
            }

            if (!File.Exists(ffmpeg))
            {
                throw new FileNotFoundException("Ffmpeg does not exist");
            }

            // UseShellExecute must be false for stream redirection. Only stderr is redirected.
            var processStart = new ProcessStartInfo(ffmpeg, args) { WindowStyle = ProcessWindowStyle.Hidden, CreateNoWindow = true, RedirectStandardError = true, UseShellExecute = false };
            var p = Process.Start(processStart);

            // Stays -1 if Process.Start returned null, which leads to the generic FfmpegException
            // below.
            int exitCode = -1;
            string output = null;
            if (p != null)
            {
                // ffmpeg writes its progress and errors to stderr. Reading it to the end before
                // waiting keeps the child from blocking on a full pipe.
                output = p.StandardError.ReadToEnd();

                // Waits at most 60 000 ms, which is 60 seconds.
                p.WaitForExit(60000);
                exitCode = p.ExitCode;
                p.Close();
            }

            if (exitCode == 0)
            {
                return wavFile;
            }

            if (!string.IsNullOrEmpty(output))
            {
                // Callers see ffmpeg's own diagnostics as the exception message.
                throw new FfmpegException(output);
            }

            throw new FfmpegException("Error occurs using Ffmpeg!");
        }

        /// <summary>
        /// Runs fpcalc.exe, taken from the entry assembly's folder or else by bare name, on the wav
        /// file and parses its key=value lines from stdout. The outputs stay null when the matching
        /// lines are absent, and callers treat that as no result.
        /// </summary>
        private static void GetFingerprintAndDuration(string wavFile, out string fingerprint, out string length)
        {
            fingerprint = null;
            length = null;
            string fpcalc = "fpcalc.exe";

            if (Assembly.GetEntryAssembly() != null && !string.IsNullOrEmpty(Assembly.GetEntryAssembly().Location))
            {
                string dllDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                if (!string.IsNullOrEmpty(dllDir))
                {
                    fpcalc = Path.Combine(dllDir, "fpcalc.exe");
                }
            }

            if (!File.Exists(fpcalc))
            {
                throw new FileNotFoundException("fpcalc.exe does not exist");
            }

            // The leading space and the quotes keep a path with spaces together as one argument.
            var processStart = new ProcessStartInfo(fpcalc, " \"" + wavFile + "\"") { WindowStyle = ProcessWindowStyle.Hidden, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };

            using (Process p = Process.Start(processStart))
            {
                StreamReader reader = p.StandardOutput;
                p.WaitForExit(60 * 1000);

                while (reader.Peek() >= 0)
                {
                    // Appending NewLine and then removing it leaves the line as ReadLine returned
                    // it, but turns a null at end of stream into an empty string.
                    string output = reader.ReadLine() + Environment.NewLine;
                    output = output.Replace(Environment.NewLine, "");
                    if (output.StartsWith("DURATION"))
                    {
                        // Takes everything after the first '='; for example, DURATION=215 gives
                        // 215. A later line with the same prefix overwrites the earlier value.
                        length = output.Substring(output.IndexOf("=", StringComparison.Ordinal) + 1);
                    }

                    // Any line starting with FINGER is taken as the fingerprint, by the same
                    // after-'=' rule.
                    if (output.StartsWith("FINGER"))
                    {
                        fingerprint = output.Substring(output.IndexOf("=", StringComparison.Ordinal) + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Sends duration and fingerprint to the fingerprint endpoint and turns a parsed answer
        /// into Tracks through CreateResultList.
        /// </summary>
        private List<Track> RequestTrackInformation(string fingerprint, string length)
        {
            if (string.IsNullOrEmpty(fingerprint))
            {
                throw new ArgumentNullException("fingerprint");
            }
            if (string.IsNullOrEmpty(length))
            {
                throw new ArgumentNullException("length");
            }

            var resList = new List<Track>();

            var request = new RestRequest("fingerprint/", Method.GET);
            // Both values go out as the text fpcalc printed, without conversion.
            request.AddParameter("duration", length);
            request.AddParameter("fingerprint", fingerprint);

            var response = _client.Execute<FingerprintResult>(request);
            LastResponse = response.Content;
            var trackResult = response.Data;
            if (trackResult != null)
            {
                return CreateResultList(trackResult);
            }

            // Same order of checks as the other requests, except that the parse-error message also
            // carries the raw response body.
            if (response.StatusCode == HttpStatusCode.OK && response.ErrorException != null)
                throw new JsonParseException("Json parse error! Response JSON: " + response.Content, response.ErrorException);
            if (response.StatusCode == HttpStatusCode.NotFound)
                throw new ServiceConnectionException("Service is not available, because of a server error");
            if ((int)response.StatusCode == 0 && response.ResponseStatus == ResponseStatus.Error &&
                string.IsNullOrEmpty(response.Content))
                throw new ConnectionException(
                    "Server is not reachable. Can be caused by missing internet connection, a firewall or if the server is down.");
            if (response.StatusCode != HttpStatusCode.OK)
                throw new HttpException(response.StatusDescription, response.StatusCode);

            // Reached only for a 200 with no data and no parse error, and returns an empty list.
            return resList;
        }

        /// <summary>
        /// Builds one Track for each returned track, taking score and source count from the Info
        /// entries whose Id equals the track's RecordingMid. With one match, its values are used as
        /// they are. With several, non-null Sources are summed and the highest non-null Score is
        /// kept. With none, both stay null. For example, matches with sources 2 and 3 and scores
        /// 0.7 and 0.9 give 5 and 0.9.
        /// </summary>
        private List<Track> CreateResultList(FingerprintResult trackResult)
        {
            if (trackResult == null)
            {
                throw new ArgumentNullException("trackResult");
            }

            var resultList = new List<Track>();
            FingerprintQueryInfo queryInfo = trackResult.Info;
            FingerprintData data = trackResult.Data;
            // No data means no tracks, and Info is not read in that case.
            if (data == null)
            {
                return resultList;
            }

            foreach (InternalTrack track in data.Tracks)
            {
                List<Identifier> ids = queryInfo.Ids.FindAll(p => p.Id.Equals(track.RecordingMid));

                int? sources = null;
                double? score = null;
                if (ids.Count == 1)
                {
                    score = ids[0].Score;
                    sources = ids[0].Sources;
                }
                else if (ids.Count > 1)
                {
                    foreach (Identifier id in ids)
                    {
                        if (id.Sources != null)
                        {
                            if (sources == null)
                            {
                                sources = id.Sources;
                            }
                            else
                            {
                                sources += id.Sources.Value;
                            }
                        }
                        if (id.Score != null)
                        {
                            if (score == null)
                            {
                                score = id.Score.Value;
                            }
                            else if (id.Score.Value > score.Value)
                            {
                                score = id.Score.Value;
                            }
                        }
                    }
                }

                var currentTrack = new Track(track, score, sources);

                resultList.Add(currentTrack);
            }

            // Sorted and then reversed, so the final order is the opposite of the order
            // TrackComparerByScore defines.
            resultList.Sort(new TrackComparerByScore());
            resultList.Reverse();
            return resultList;
        }

        /// <summary>
        /// Creates a picture url from an Asin. Amazon only.
        /// </summary>
        /// <param name="asin">Asin from release, e.g. B009848466</param>
        /// <returns>Uri to image</returns>
        public Uri GetCoverUri(string asin)
        {
            // Inserts the Asin into a fixed image address. No request is made and the Asin is not
            // validated.
            if (!string.IsNullOrEmpty(asin))
            {
                return new Uri(string.Format("http://images.amazon.com/images/P/{0}.jpg", asin));
            }
            return null;
        }

        /// <summary>
        /// Creates a picture url from an Asin. Amazon only.
        /// </summary>
        /// <param name="asin">Asin from release, e.g. B009848466</param>
        /// <returns>Uri to image</returns>
        public Uri GetSmallCoverUri(string asin)
        {
            // Same as GetCoverUri but with a different fixed file-name suffix.
            if (!string.IsNullOrEmpty(asin))
            {
                return new Uri(string.Format("http://images.amazon.com/images/P/{0}.00._PE20_SCMZZZZZZZ_.jpg", asin));
            }
            return null;
        }

        /// <summary>
        /// Creates a picture from an Asin. Amazon only.
        /// </summary>
        /// <param name="asin">Asin from release, e.g. B009848466</param>
        /// <returns>Uri to image</returns>
        public BitmapImage GetAmazonCover(string asin)
        {
            // Downloads synchronously. Returns null when the image service answers with its 1x1
            // placeholder.
            if (!string.IsNullOrEmpty(asin))
            {
                Uri uri = GetCoverUri(asin);
                return DownloadImage(uri);
            }
            return null;
        }

        /// <summary>
        /// Creates a small picture from an Asin. Amazon only.
        /// </summary>
        /// <param name="asin">Asin from release, e.g. B009848466</param>
        /// <returns>Uri to image</returns>
        public BitmapImage GetAmazonSmallCover(string asin)
        {
            if (!string.IsNullOrEmpty(asin))
            {
                Uri uri = GetSmallCoverUri(asin);
                return DownloadImage(uri);
            }
            return null;
        }

        /// <summary>
        /// Downloads the bytes synchronously and decodes them into a frozen BitmapImage. A 1x1
        /// image is treated as the no-image placeholder and gives null. Network errors from
        /// DownloadData propagate to the caller.
        /// </summary>
        private BitmapImage DownloadImage(Uri uri)
        {
            if (uri != null)
            {
                using (var wc = new WebClient())
                {
                    // With the default cache level, a copy from the system cache or a fresh server
                    // response may be used, as the cache rules allow.
                    wc.CachePolicy = new RequestCachePolicy(RequestCacheLevel.Default);

                    byte[] imageData = wc.DownloadData(uri);
                    if (imageData == null) return null;
                    var ms = new MemoryStream(imageData);

                    var img = new BitmapImage();

                    img.BeginInit();

                    img.StreamSource = ms;
                    // OnLoad makes EndInit read the whole stream, which is why the MemoryStream
                    // can be closed right after.
                    img.CacheOption = BitmapCacheOption.OnLoad;

                    img.EndInit();

                    // A frozen image can be used from threads other than the one that created it.
                    img.Freeze();
                    ms.Close();
                    /*
                     * img is 1x1 picture, amazon error picture
                     */
                    if (img.PixelHeight != 1 || img.PixelWidth != 1)
                    {
                        return img;
                    }
                }
            }
            return null;
        }

        //Cover Art Archive
        /// <summary>
        /// http://musicbrainz.org/doc/Cover_Art_Archive
        /// </summary>
        /// <param name="releaseGid"></param>
        /// <returns></returns>
        public List<Uri> GetCoverArtArchiveUris(string releaseGid)
        {
            if (string.IsNullOrEmpty(releaseGid))
            {
                return null;
            }
            // Reads the release's JSON listing from the Cover Art Archive and collects the image
            // address of each entry marked front. A 400 or 404 answer counts as no covers and
            // gives an empty list. Other web errors, and failures with no HTTP answer, are
            // rethrown.
            var uris = new List<Uri>();
            try
            {
                using (var webClient = new WebClient())
                {
                    var json = webClient.DownloadString(string.Format("http://coverartarchive.org/release/{0}", releaseGid));
                    var jsonObject = JObject.Parse(json);
                    foreach (var token in (JArray)jsonObject["images"])
                    {
                        var jObject = token as JObject;
                        if (jObject != null)
                        {
                            bool front = false;
                            try
                            {
                                // front is read as a string and parsed. A missing or non-boolean
                                // value throws, the exception is caught, and the entry is treated
                                // as not front.
                                front = bool.Parse((string)jObject["front"]);
                            }
                            catch (Exception)
                            {
                            }
                            if (front)
                            {
                                string src = (string)jObject["image"];
                                if (!string.IsNullOrEmpty(src))
                                {
                                    var uri = new Uri(src);
                                    uris.Add(uri);
                                }
                            }
                        }
                    }
                }
            }
            catch (WebException we)
            {
                // Response is null when no HTTP answer arrived, as on a connection failure, and
                // that case is rethrown.
                var response = (HttpWebResponse)we.Response;
                if (response == null || (response.StatusCode != HttpStatusCode.BadRequest && response.StatusCode != HttpStatusCode.NotFound))
                { throw; }
            }
            return uris;
        }

        /// <summary>
        /// Try to get cover from http://coverartarchive.org/
        /// </summary>
        /// <param name="release">Jalnelin release</param>
        /// <returns>picture from release</returns>
        public BitmapImage GetCoverArtArchiveCover(Release release)
        {
            // A release without a Mid gives null rather than an exception, as in the TrackRelease
            // overload.
            if (release == null || string.IsNullOrEmpty(release.Mid))
            {
                return null;
            }

            return GetCoverArtArchiveCover(release.Mid);
        }

        /// <summary>
        /// Try to get cover from http://coverartarchive.org/
        /// </summary>
        /// <param name="release">Jalnelin release</param>
        /// <returns>picture from release</returns>
        public BitmapImage GetCoverArtArchiveCover(TrackRelease release)
        {
            if (release == null || string.IsNullOrEmpty(release.Mid))
            {
                return null;
            }

            return GetCoverArtArchiveCover(release.Mid);
        }

        /// <summary>
        /// Try to get cover from http://coverartarchive.org/
        /// </summary>
        /// <param name="releaseGid">MusicBrainz release mid</param>
        /// <returns>picture from release</returns>
        public BitmapImage GetCoverArtArchiveCover(string releaseGid)
        {
            if (string.IsNullOrEmpty(releaseGid))
            {
                return null;
            }
            // Tries each front image in listing order and returns the first one that is not a 1x1
            // placeholder. A download error on any of them propagates.
            List<Uri> uris = GetCoverArtArchiveUris(releaseGid);
            if (uris != null && uris.Count > 0)
            {
                foreach (Uri uri in uris)
                {
                    BitmapImage bitmap = DownloadImage(uri);
                    if (bitmap != null)
                    {
                        return bitmap;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Try to get cover from https://www.amazon.com/ or http://coverartarchive.org/
        /// </summary>
        /// <param name="release">Jalnelin release</param>
        /// <returns>picture from release</returns>
        public BitmapImage GetCover(Release release)
        {
            // Unlike the other cover methods, a null release throws here.
            if (release == null)
            {
                throw new ArgumentNullException("release");
            }

            // Tries the Asin-based image first and then the Cover Art Archive by Mid. Returns null
            // when neither yields an image.
            if (!string.IsNullOrEmpty(release.Asin))
            {
                BitmapImage bitmap = GetAmazonCover(release.Asin);
                if (bitmap != null)
                {
                    return bitmap;
                }
            }

            if (!string.IsNullOrEmpty(release.Mid))
            {
                var bitmapEng = GetCoverArtArchiveCover(release.Mid);
                if (bitmapEng != null)
                {
                    return bitmapEng;
                }
            }

            return null;
        }


    }
}
